/*
 * Code-behind for a Rg.Plugins.Popup popup page whose content comes entirely from its compiled
 * XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopup : PopupPage
    {
        public LoadingPopup ()
        {
            InitializeComponent();
        }
    }
}
