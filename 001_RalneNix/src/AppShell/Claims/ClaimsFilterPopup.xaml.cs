/*
 * Presents claims filter options as a popup page whose XAML bindings read from the supplied view
 * model.
 */
using RalneNix.AppShell.ViewModels.Member;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.Views;
using RalneNix.Properties;
namespace RalneNix.AppShell.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimsFilterPopup : PopupPage
    {
        public ClaimsFilterPopup(ClaimsFilterPopupViewModel viewModel)
        {
            // Assigned before InitializeComponent, so XAML-created children inherit this view
            // model as they are built.
            BindingContext = viewModel;
            InitializeComponent();
        }
    }
}
