/*
 * Code-behind for a compiled-XAML member page whose view model is built from ApiManager.Claims.
 */
using RalneNix.AppShell.Components;
using RalneNix.AppShell.ViewModels;
using RalneNix.AppShell.ViewModels.Member;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimsPage : BaseMemberShellPage
    {
        protected override MemberSelector MemberSelectorComponent => MemberSelector;

        public ClaimsPage()
        {
            // Set before InitializeComponent, so bindings created while loading the XAML already
            // see this view model.
            BindingContext = new ClaimsPageViewModel(ApiManager.Claims);
            InitializeComponent();
        }
    }
}
