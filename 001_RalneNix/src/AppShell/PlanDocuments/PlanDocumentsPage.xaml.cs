/*
 * Page that builds a document view model from a plan-documents service and a document API, then
 * loads its XAML layout.
 */
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RalneNix.AppShell.Helpers;
using RalneNix.Models;


namespace RalneNix.AppShell.PlanDocuments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanDocumentsPage : BaseMemberShellPage
    {
        /// <summary>
        /// Hands the base page the member selector declared in the XAML.
        /// </summary>
        protected override Components.MemberSelector MemberSelectorComponent => MemberSelector;

        public PlanDocumentsPage()
        {
            // Set before InitializeComponent, so XAML bindings resolve against this view model
            // when they are created.
            BindingContext = new PlanDocumentsPageViewModel( ServiceHelper.GetService(MobileServiceType.PlanDocuments), ApiManager.Document );
            InitializeComponent();
        }
    }
}
