using RalneNix.Models;
using RalneNix.Models.Claims;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;

using Rg.Plugins.Popup.Services;
using RalneNix.AppShell.Claims;
using RalneNix.AppShell.Services;
using RalneNix.AppShell.Navigation;
using System.Net.Http;
using System.Net.Http.Headers;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class ClaimsPageViewModel : BaseMemberDrivenViewModel
    {
        protected sealed override bool HasRequiredMemberData()
        {
            return base.HasRequiredMemberData() && Claims?.Count > 0;
        }

        private const int DEFAULT_REMAINING_ITEMS_THRESHOLD = 5;
        private const int PAGE_SIZE = 30;
        private readonly ClaimsApiManager _claimsApiManager;

        private MobileService ClaimsService { get; }
        private readonly IShellNavigationService _navigationService;

        private static readonly DateTime DEFAULT_START_DATE = DateTime.Today.AddYears(-3);
        private static readonly DateTime DEFAULT_END_DATE = DateTime.Today.AddYears(1);

        private DateTime StartDate
        {
            get => startDate;
            set => SetProperty(ref startDate, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(FilterCount));
                OnPropertyChanged(nameof(FilterButtonText));
            });
        }

        private DateTime EndDate
        {
            get => endDate;
            set => SetProperty(ref endDate, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(FilterCount));
                OnPropertyChanged(nameof(FilterButtonText));
            });
        }

        private DateTime startDate = DEFAULT_START_DATE;
        private DateTime endDate = DEFAULT_END_DATE;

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

        private RangedObservableCollection<ClaimHeader> claims = new RangedObservableCollection<ClaimHeader>();

        public RangedObservableCollection<ClaimHeader> Claims
        {
            get => claims;
            set => SetProperty(ref claims, value, onChanged: OnClaimsChanged);
        }

        private ClaimHeader selectedClaim;

        public ClaimHeader SelectedClaim
        {
            get => selectedClaim;
            set => SetProperty(ref selectedClaim, value);
        }

        private Int32 remainingItemsThreshold = DEFAULT_REMAINING_ITEMS_THRESHOLD;

        public Int32 RemainingItemsThreshold
        {
            get => remainingItemsThreshold;
            set => SetProperty(ref remainingItemsThreshold, value, onChanged: () =>
            {
                OnPropertyChanged(nameof(HasMoreData));
            });
        }

        private ICommand selectedClaimChangedCommand;

        public ICommand SelectedClaimChangedCommand
        {
            get => selectedClaimChangedCommand;
            set => SetProperty(ref selectedClaimChangedCommand, value);
        }

        private ICommand nextPageCommand;

        public ICommand NextPageCommand
        {
            get => nextPageCommand;
            set => SetProperty(ref nextPageCommand, value);
        }

        private ICommand openClaimFilterCommand;

        public ICommand OpenClaimFilterCommand
        {
            get => openClaimFilterCommand;
            set => SetProperty(ref openClaimFilterCommand, value);
        }

        public int FilterCount
        {
            get
            {
                var count = 0;

                if (StartDate != DEFAULT_START_DATE || EndDate != DEFAULT_END_DATE)
                {
                    count++;
                }

                return count;
            }
        }

        public string FilterButtonText
        {
            get
            {
                var text = Properties.HxResources.ClaimsFilterButton;

                var filterCount = FilterCount;

                if (filterCount > 0)
                {
                    text += $" [{filterCount}]";
                }

                return text;
            }
        }

        public ClaimsPageViewModel(ClaimsApiManager claimsApiManager)
        {
            _claimsApiManager = claimsApiManager;
            ClaimsService = ServiceHelper.GetService(MobileServiceType.Claims);
            _navigationService = DependencyService.Get<IShellNavigationService>();

            SelectedClaimChangedCommand = new Command(async () =>
            {
                await ViewClaimDetail();
            });

            OpenClaimFilterCommand = new Command(async () =>
            {
                await OpenClaimFilter();
            });

            NextPageCommand = new Command(async () =>
            {
                await LoadClaimsData(allowPaging: true);
            }, () => HasMoreData);
        }

        protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Claims.List.Viewed", record.AnalyticsProperties);

            if (CurrentRecord != record)
            {
                ResetClaimsData();
            }

            await base.RefreshViewDataFromModel(record);
            await LoadClaimsData(allowPaging: false);
        }

        private async Task LoadClaimsData(bool allowPaging)
        {
            if (!(allowPaging || (HasMoreData && Claims.Count == 0))) { return; }

            HasMoreData = false;

            try
            {
                if (CurrentRecord == null) { return; }
                if (ClaimsService == null) { return; }

                var serviceId = ClaimsService.Service.ServiceID;

                var searchRequest = new ClaimsSearchRequest
                {
                    BeginDate = StartDate,
                    EndDate = EndDate,
                    Start = Claims.Count + 1,
                    Count = PAGE_SIZE,
                    PatientId = GetCurrentRecordIdentifier(ClaimsService.Service),
                    SortField = "DOSStart",
                    SortDirection = ClaimsSortDirection.Descending
                };

                var searchResponse = await _claimsApiManager.GetClaimsAsync(serviceId, searchRequest);

                IsAuthorized = searchResponse == null || searchResponse?.DeniedRecordCount == 0;

                if(searchResponse?.Records != null)
                {
                    Claims.AddRange(searchResponse.Records);
                    OnClaimsChanged();
                }

                if(searchResponse?.Records?.Count >= PAGE_SIZE)
                {
                    HasMoreData = true;
                }
            }
#if DEBUG
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                throw;
            }
#else
            catch
            {
                // Loading claims data never needs to block on exception
            }
#endif
        }

        private async Task OpenClaimFilter()
        {
            var viewModel = new ClaimsFilterPopupViewModel
            {
                StartDate = StartDate,
                EndDate = EndDate
            };

            viewModel.OnApply += FilterChanged;

            await PopupNavigation.Instance.PushAsync(new ClaimsFilterPopup(viewModel), true);
        }

        private async void FilterChanged(object sender, ClaimsFilterEventArgs e)
        {
            if (e.Reset)
            {
                StartDate = DEFAULT_START_DATE;
                EndDate = DEFAULT_END_DATE;

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Claims.List.Filter.Reset", CurrentRecord.AnalyticsProperties);
            }
            else
            {
                StartDate = e.StartDate;
                EndDate = e.EndDate;

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Claims.List.Filter.Changed", CurrentRecord.AnalyticsProperties);
            }

            ResetClaimsData();

            await RefreshWithLoadingOverlay(CurrentRecord, false);
        }

        private async Task ViewClaimDetail()
        {
            if (SelectedClaim == null) { return; }

            var payload = Uri.EscapeDataString(Newtonsoft.Json.JsonConvert.SerializeObject(SelectedClaim));

            await _navigationService.GoToPageAsync(Navigation.Routes.ClaimsDetailWithParams, payload);

            SelectedClaim = null;
        }

        private void ResetClaimsData()
        {
            Claims = new RangedObservableCollection<ClaimHeader>();
            HasMoreData = true;
        }

        protected void OnClaimsChanged()
        {
            HasMemberData = HasRequiredMemberData();
        }
    }
}
