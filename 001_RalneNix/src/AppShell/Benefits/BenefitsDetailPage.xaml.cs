/*
 * Member benefits detail page whose view model is built around the eligibility service, and which
 * hands its XAML-declared member selector to the shared member shell base page.
 */
using RalneNix.AppShell.Components;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Benefits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitsDetailPage : BaseMemberShellPage
    {
        /// <summary>
        /// Gives the base page the selector control named in the XAML markup.
        /// </summary>
        protected override MemberSelector MemberSelectorComponent
        {
            get => MemberSelector;
        }

        public BenefitsDetailPage()
        {
            // Assigned before InitializeComponent, so controls created from the XAML inherit this
            // view model as their binding context.
            BindingContext = new BenefitsDetailViewModel(ServiceHelper.GetService(MobileServiceType.Eligibility));
            InitializeComponent();
        }
    }
}
