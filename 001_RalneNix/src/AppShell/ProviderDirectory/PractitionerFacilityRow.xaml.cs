/*
 * Code-behind for a StackLayout whose content is declared in XAML compiled at build time.
 */
using RalneNix.AppShell.Components;
using RalneNix.AppShell.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.ProviderDirectory {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PractitionerFacilityRow : StackLayout {

        public PractitionerFacilityRow() {
            // Builds the XAML-declared children, so they exist only after this call returns.
            InitializeComponent();
        }

    }
}
