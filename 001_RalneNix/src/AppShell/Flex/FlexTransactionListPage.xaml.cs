/*
 * Shows a list of flex transactions that arrive through Shell navigation as a URL-escaped JSON
 * query parameter. The constructor binds an empty placeholder view model, and LoadDataAsync later
 * swaps in the real one.
 */
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Models.Flex;
using Microsoft.AppCenter.Analytics;
using RalneNix.AppShell.Navigation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Flex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpFlexTransactions), Routes.FlexTransactionsParam)]
    public partial class FlexTransactionListPage : BaseShellPage
    {
        private string flexTransactions;

        //Page parameters
        public string qpFlexTransactions
        {
            get => flexTransactions;
            set
            {
                // Ordinal comparison means assigning an identical string raises no change
                // notification.
                if (!string.Equals(flexTransactions, value, StringComparison.Ordinal))
                {
                    flexTransactions = value;
                    OnPropertyChanged(nameof(qpFlexTransactions));
                }
            }
        }

        public FlexTransactionListPage()
        {
            InitializeComponent();

            // Placeholder with an empty Guid and an empty list, so bindings have a target before
            // the parameter is read.
            this.BindingContext = new FlexTransactionListViewModel(Guid.Empty, new List<FlexTransaction>());
        }

        protected override Task LoadDataAsync()
        {
            // The parameter is unescaped first because it arrives URL-encoded.
            FlexTransactionListViewModel viewModel = JsonConvert.DeserializeObject<FlexTransactionListViewModel>(Uri.UnescapeDataString(this.qpFlexTransactions));
            Analytics.TrackEvent("Flex.Transactions.Viewed", viewModel.AnalyticsProperties);
            // Swapping the binding context rebinds the whole page to the deserialized model.
            this.BindingContext = viewModel;

            return Task.CompletedTask;
        }
    }
}
