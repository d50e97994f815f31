/*
 * Code-behind for a FlexLayout row whose child views come from the paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Settings {
    public partial class SettingsExrItemRow : FlexLayout {

        public SettingsExrItemRow () {
            InitializeComponent ();
        }
    }
}
