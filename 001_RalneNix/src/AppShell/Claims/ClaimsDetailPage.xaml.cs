/*
 * Shows one claim's details. Shell navigation hands the page a URL-escaped JSON claim through
 * qpClaimDetail. LoadDataAsync decodes that claim into the view model, records an analytics event
 * for it, and then asks the claims API for the claim's original view. qpClaimDetail must already
 * hold the claim when LoadDataAsync runs.
 */
using System;
using System.Threading.Tasks;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models;
using RalneNix.AppShell.Navigation;
using RalneNix.Models.Claims;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Claims
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpClaimDetail), Routes.ClaimDetailParam)]
    public partial class ClaimsDetailPage : BaseShellPage
    {
        public string qpClaimDetail
        {
            get
            {
                return _qpClaimDetail;
            }
            set
            {
                // An ordinal match with the stored value skips both the assignment and the change
                // notification.
                if (String.Equals(_qpClaimDetail, value, StringComparison.Ordinal))
                {
                    // String did not change
                    return;
                }
                _qpClaimDetail = value;
                this.OnPropertyChanged(nameof(qpClaimDetail));
            }
        }
        private string _qpClaimDetail;

        private readonly ClaimsDetailPageViewModel viewModel;

        public ClaimsDetailPage()
        {
            InitializeComponent();

            // The view model is both the binding source and the field that LoadDataAsync fills.
            BindingContext = viewModel = new ClaimsDetailPageViewModel(ApiManager.Claims);
        }

        protected override async Task LoadDataAsync()
        {
            // The query value is unescaped before parsing, since it arrives URL-encoded. The claim
            // must parse to non-null, because the next two lines read its members.
            viewModel.Claim = JsonConvert.DeserializeObject<ClaimHeader>(Uri.UnescapeDataString(qpClaimDetail));

            Analytics.TrackEvent("Claims.Detail.Viewed", viewModel.Claim.AnalyticsProperties);

            // The request is keyed by the claims service's ServiceID together with the claim's
            // ClaimNum.
            viewModel.OriginalView = await ApiManager.Claims.GetOriginalView(ServiceHelper.GetService(MobileServiceType.Claims).Service.ServiceID, viewModel.Claim.ClaimNum);
        }
    }
}
