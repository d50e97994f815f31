/*
 * Shows one claim's lines. Shell passes the claim as an escaped JSON query parameter, and
 * LoadDataAsync decodes it into the bound view model, then records an analytics event.
 */
using System;
using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models.Claims;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using RalneNix.AppShell.Navigation;

namespace RalneNix.AppShell.Claims
{
    [QueryProperty(nameof(qpClaimDetail), Routes.ClaimDetailParam)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimsLinesPage : BaseShellPage
    {
        private string _qpClaimDetail;

        /// <summary>
        /// Shell assigns this from the route parameter named in the QueryProperty attribute.
        /// </summary>
        public string qpClaimDetail
        {
            get
            {
                return _qpClaimDetail;
            }

            set
            {
                // Ordinal equality means reassigning the same string raises no change
                // notification.
                if (string.Equals(_qpClaimDetail, value, StringComparison.Ordinal))
                {
                    return;
                }

                _qpClaimDetail = value;
                OnPropertyChanged();
            }
        }

        private readonly ClaimsLinesPageViewModel viewModel;

        public ClaimsLinesPage()
        {
            InitializeComponent();

            // The view model is also the binding context, so XAML bindings see Claim once
            // LoadDataAsync sets it.
            BindingContext = viewModel = new ClaimsLinesPageViewModel();
        }

        protected override Task LoadDataAsync()
        {
            // Needs qpClaimDetail already set, because the JSON is unescaped before it is
            // deserialized.
            viewModel.Claim = JsonConvert.DeserializeObject<ClaimHeader>(Uri.UnescapeDataString(qpClaimDetail));

            Analytics.TrackEvent("Claims.Lines.Viewed", viewModel.Claim.AnalyticsProperties);

            // All work above is synchronous, so an already-completed task is returned.
            return Task.CompletedTask;
        }
    }
}
