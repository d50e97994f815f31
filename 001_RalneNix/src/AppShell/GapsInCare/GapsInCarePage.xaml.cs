/*
 * Page with an XAML layout that binds to a new GapsInCarePageViewModel and gives its base shell
 * page the page's member selector.
 */
using RalneNix.AppShell.Components;
using RalneNix.AppShell.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.GapsInCare
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GapsInCarePage : BaseMemberShellPage
    {
        protected override MemberSelector MemberSelectorComponent => MemberSelector;

        public GapsInCarePage()
        {
            // Set before InitializeComponent so XAML bindings resolve against this view model as
            // the elements are built.
            BindingContext = new GapsInCarePageViewModel();
            InitializeComponent();
        }
    }
}
