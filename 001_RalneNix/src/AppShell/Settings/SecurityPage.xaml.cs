/*
 * Builds the security page's SecurityViewModel for the ProfileV2 service's id, subscribes the view
 * model to the biometric switch, and loads the view model's data through LoadDataAsync.
 */
using System.Threading.Tasks;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Settings;
using RalneNix.Models;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Settings
{
    /// <summary>
    /// The security page (Routes.SecurityFullPath): password change, security questions and the
    /// biometric sign-in switch.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecurityPage : BaseShellPage
    {
        private readonly SecurityViewModel _viewModel;

        public SecurityPage()
        {
            InitializeComponent();
            // The ProfileV2 service must be among the user's services, because its result is
            // dereferenced for the service id.
            var profileService = ServiceHelper.GetService(MobileServiceType.ProfileV2);
            BindingContext = _viewModel = new SecurityViewModel(profileService.Service.ServiceID, this);
            // The switch's Activated event goes straight to the view model's handler.
            BiometricSwitch.Activated += _viewModel.BiometricToggled;
        }

        protected override Task LoadDataAsync()
        {
            return _viewModel.LoadData();
        }
    }
}
