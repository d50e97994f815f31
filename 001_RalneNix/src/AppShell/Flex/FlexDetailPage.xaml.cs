/*
 * Shows one flex account passed in through Shell navigation as URL-escaped JSON: the page starts
 * bound to a view model with no account, then LoadDataAsync decodes the account, logs a view event
 * and binds a new view model built from it.
 */
using System;
using System.Threading.Tasks;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models.Flex;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.Models;
using Microsoft.AppCenter.Analytics;
using RalneNix.AppShell.Navigation;

namespace RalneNix.AppShell.Flex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpFlexAccount), Routes.FlexDetailParam)]
    public partial class FlexDetailPage : BaseShellPage
    {
        private string _qpFlexAccount;
        private readonly MobileService flexService;

        public string qpFlexAccount
        {
            get => _qpFlexAccount;
            set
            {
                // An ordinally identical string returns early, so setting the same value raises no
                // property change.
                if (string.Equals(_qpFlexAccount, value, StringComparison.Ordinal))
                {
                    return;
                }

                _qpFlexAccount = value;
                OnPropertyChanged(nameof(qpFlexAccount));
            }
        }

        public FlexDetailPage() : base()
        {
            InitializeComponent();
            flexService = ServiceHelper.GetService(MobileServiceType.Flex);
            // No account exists yet, so the view model gets null until LoadDataAsync replaces it.
            BindingContext = new FlexDetailViewModel(flexService, null);
        }
        protected override Task LoadDataAsync()
        {
            // The query value arrives escaped, so it is unescaped before the JSON is parsed into a
            // FlexAccount.
            var flexAccount = JsonConvert.DeserializeObject<FlexAccount>(Uri.UnescapeDataString(qpFlexAccount));
            Analytics.TrackEvent("Flex.Detail.Viewed", flexAccount.AnalyticsProperties);

            // A fresh view model replaces the placeholder, rebinding the page to the decoded
            // account.
            BindingContext = new FlexDetailViewModel(flexService, flexAccount);
            return Task.CompletedTask;
        }
    }
}
