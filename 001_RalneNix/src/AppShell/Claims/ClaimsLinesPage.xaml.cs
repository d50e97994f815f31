using System;
using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models.Claims;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;

namespace RalneNix.AppShell.Claims
{
    [QueryProperty(nameof(qpClaimDetail), "claimdetail")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimsLinesPage : BaseShellPage
    {
        private string qpClaim;

        public string qpClaimDetail
        {
            get
            {
                return qpClaim;
            }

            set
            {
                // An identical value raises no PropertyChanged, so repeating the same navigation
                // leaves the page unchanged.
                if (string.Equals(qpClaim, value, StringComparison.Ordinal))
                {
                    return;
                }

                qpClaim = value;
                OnPropertyChanged();
            }
        }

        private readonly ClaimsLinesPageViewModel viewModel;

        public ClaimsLinesPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new ClaimsLinesPageViewModel();
        }

        protected override Task LoadDataAsync()
        {
            // Shell hands the claim over as URL-encoded JSON in the "claimdetail" query value, so
            // it is unescaped before deserializing.
            var aClaim = JsonConvert.DeserializeObject<ClaimHeader>(Uri.UnescapeDataString(qpClaimDetail));
            viewModel.Claim = aClaim;

            Analytics.TrackEvent("Claims.Lines.Viewed", viewModel.Claim.AnalyticsProperties);

            // All work here is synchronous, so an already-completed task is returned.
            return Task.CompletedTask;
        }
    }
}
