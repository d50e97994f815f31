/*
 * Loads the current member's flex accounts in pages of 30 and lets the user open one in a detail
 * page. A refresh for a different member clears the list and loads the first page again. After
 * that, the list's remaining-items trigger runs NextPageCommand to load further pages. Whether
 * more pages may exist is kept as the RemainingItemsThreshold value. HasMemberData is recomputed
 * whenever accounts are added or the list is replaced.
 */
using RalneNix.Api;
using RalneNix.AppShell.Claims;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.Models;
using RalneNix.Models.Claims;
using RalneNix.Models.Flex;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class FlexPageViewModel : BaseMemberDrivenViewModel
    {
        /// <summary>
        /// Needs the base conditions plus at least one loaded account; a null list counts as none.
        /// </summary>
        protected sealed override bool HasRequiredMemberData()
        {
            return base.HasRequiredMemberData() && FlexAccounts?.Count > 0;
        }

        private const int DEFAULT_REMAINING_ITEMS_THRESHOLD = 5;
        private const int PAGE_SIZE = 30;
        private readonly FlexApiManager _flexApiManager;

        private MobileService FlexService { get; }
        private readonly IShellNavigationService _navigationService;

        /// <summary>
        /// Stored as the threshold itself: 5 means more pages may exist, and -1 means none, which
        /// Xamarin.Forms treats as turning the remaining-items trigger off.
        /// </summary>
        private bool HasMoreData
        {
            get => RemainingItemsThreshold == DEFAULT_REMAINING_ITEMS_THRESHOLD;
            set
            {
                if (HasMoreData == value) { return; }
                RemainingItemsThreshold = value ? DEFAULT_REMAINING_ITEMS_THRESHOLD : -1; 
                OnPropertyChanged();
            }
        }

        private RangedObservableCollection<FlexAccount> flexAccounts = new RangedObservableCollection<FlexAccount>();

        public RangedObservableCollection<FlexAccount> FlexAccounts

        {
            get => flexAccounts;
            set => SetProperty(ref flexAccounts, value, onChanged: OnFlexAccountsChanged);
        }

        private FlexAccount selectedFlexAccount;

        public FlexAccount SelectedFlexAccount
        {
            get => selectedFlexAccount;
            set => SetProperty(ref selectedFlexAccount, value);
        }

        private Int32 remainingItemsThreshold = DEFAULT_REMAINING_ITEMS_THRESHOLD;

        /// <summary>
        /// HasMoreData is derived from this value, so its change is raised here too.
        /// </summary>
        public Int32 RemainingItemsThreshold
        {
            get => remainingItemsThreshold;
            set => SetProperty(ref remainingItemsThreshold, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(HasMoreData));
            });
        }

        private ICommand selectedFlexChangedCommand;

        public ICommand SelectedFlexChangedCommand
        {
            get => selectedFlexChangedCommand;
            set => SetProperty(ref selectedFlexChangedCommand, value);
        }

        private ICommand nextPageCommand;

        public ICommand NextPageCommand
        {
            get => nextPageCommand;
            set => SetProperty(ref nextPageCommand, value);
        }

        public FlexPageViewModel(FlexApiManager flexApiManager)
        {
            _flexApiManager = flexApiManager;

            FlexService = ServiceHelper.GetService(MobileServiceType.Flex);
            _navigationService = DependencyService.Get<IShellNavigationService>();

            SelectedFlexChangedCommand = new Command(async () =>
            {
                await ViewFlexDetail();
            });

            NextPageCommand = new Command(async () =>
            {
                await LoadFlexData(allowPaging: true);
            }, () => HasMoreData);
        }

        protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Flex.List.Viewed", record.AnalyticsProperties);

            // Clears the old member's accounts before loading, so rows from two members are never
            // mixed.
            if (CurrentRecord != record)
            {
                ResetFlexData();
            }

            await base.RefreshViewDataFromModel(record);
            await LoadFlexData(allowPaging: false);
        }

        private async Task LoadFlexData(bool allowPaging)
        {
            // Paging calls always go ahead. A plain refresh loads only into an empty list that
            // still expects data, so revisiting a filled page does not fetch page one again.
            if (!(allowPaging || (HasMoreData && FlexAccounts.Count == 0))) { return; }

            // Cleared before the request so the trigger cannot start a second load while one is
            // running. It stays cleared on every early return below.
            HasMoreData = false;

            if (CurrentRecord == null) { return; }
            if (FlexService == null) { return; }

            var serviceId = FlexService.Service.ServiceID;

            var searchRequest = new FlexSearchRequest
            {
                Start = FlexAccounts.Count + 1,
                Count = PAGE_SIZE,
                PatientId = GetCurrentRecordIdentifier(FlexService.Service)
            };

            var searchResponse = await _flexApiManager.SearchFlex(serviceId, searchRequest);

            // A null response leaves HasMoreData false, which stops paging.
            if (searchResponse == null) { return; }

            FlexAccounts.AddRange(searchResponse.Records);
            // AddRange changes the existing collection without going through the setter, so the
            // member-data check is rerun by hand.
            OnFlexAccountsChanged();

            // Only a full page suggests more may follow. For example, 30 records turn paging back
            // on, but 12 leave it off.
            if(searchResponse.Records.Count >= PAGE_SIZE)
            {
                HasMoreData = true;
            }
        }

        private async Task ViewFlexDetail()
        {
            if (SelectedFlexAccount == null) { return; }

            // The account travels as escaped JSON so it can be passed as a route parameter.
            var payload = Uri.EscapeDataString(Newtonsoft.Json.JsonConvert.SerializeObject(SelectedFlexAccount));

            await _navigationService.GoToPageAsync(Navigation.Routes.FlexDetailWithParams, payload);

            // Clearing the selection lets the same account be chosen again.
            SelectedFlexAccount = null;
        }

        private void ResetFlexData()
        {
            FlexAccounts = new RangedObservableCollection<FlexAccount>();
            // Restores HasMoreData so the next non-paging load passes its guard on the now empty
            // list.
            HasMoreData = true;
        }

        protected void OnFlexAccountsChanged()
        {
            HasMemberData = HasRequiredMemberData();
        }
    }
}
