/*
 * Constructs the login page: passes its name to the shared base page, loads the compiled XAML
 * layout, then hides the navigation bar.
 */
using RalneNix.Properties;
using RalneNix.Services;
using RalneNix.Services.Response;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.Entities;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : PageBase
    {
        public LoginPage() : base("LoginPage")
        {
            InitializeComponent();

            // This only takes effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
