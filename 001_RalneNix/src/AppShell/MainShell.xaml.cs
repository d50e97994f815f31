using RalneNix.AppShell.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell
{
    /// <summary>
    /// The main screen after sign-in when MobileX is on.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainShell : Shell
    {
        public MainShell()
        {
            InitializeComponent();
        }

        protected override async void OnNavigated(ShellNavigatedEventArgs args)
        {
            base.OnNavigated(args);
            await DependencyService.Get<IShellNavigationService>().HandleShellNavigatedEvent(args);
        }
    }
}
