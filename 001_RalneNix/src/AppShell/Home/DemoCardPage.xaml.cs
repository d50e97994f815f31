/*
 * Home page that, when its data loads, removes the claims tab from the current shell section
 * unless the app context lists a mobile service of the Claims type.
 */
using RalneNix.Core;
using RalneNix.Models;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoCardPage : BaseShellPage
    {
        public DemoCardPage()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            var hasClaims = HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.Claims);
            if (!hasClaims)
            {
                var items = Shell.Current.CurrentItem.CurrentItem.Items;
                // First throws InvalidOperationException if no item in the section has the route
                // "claims".
                var tab = items.First(x => x.Route == "claims");
                items.Remove(tab);
            }
        }
    }
}
