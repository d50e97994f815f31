/*
 * Demo page built only from its XAML. Its data-load override has nothing to fetch and completes at
 * once.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoPage : BaseShellPage
    {
        public DemoPage()
        {
            InitializeComponent();
        }

        protected override Task LoadDataAsync()
        {
            return Task.CompletedTask;
        }
    }
}
