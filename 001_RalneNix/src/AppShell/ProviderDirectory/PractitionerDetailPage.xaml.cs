/*
 * Shows one practitioner's details in the app shell. Shell navigation passes a "practitionerId"
 * query value into the page, and LoadDataAsync uses that stored id to search the provider
 * directory. It then binds the first matching record through a view model. While the page is
 * visible, it also listens for phone dialer error messages and shows them as alerts.
 */
#nullable enable
using System;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Notifications;
using RalneNix.AppShell.ViewModels;
using RalneNix.Models;
using RalneNix.Models.ProviderDirectory;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.ProviderDirectory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(OrgProviderIdRaw), "practitionerId")]
    public partial class PractitionerDetailPage : BaseShellPage
    {
        string orgProviderIdRaw;

        /// <summary>
        /// Raises OnPropertyChanged only when the value really changes, using an ordinal
        /// (case-sensitive) comparison.
        /// </summary>
        string _orgProviderIdRaw {
            get => orgProviderIdRaw;
            set {
                if (string.Equals(this.orgProviderIdRaw, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.orgProviderIdRaw = value;
                OnPropertyChanged();
            }
        }

        protected override bool RequiresNavbarIcons => false;

        /// <summary>
        /// Write-only entry point filled by the QueryProperty attribute. An unchanged value is
        /// dropped before it reaches the backing property.
        /// </summary>
        public string OrgProviderIdRaw {
            set {
                if (this._orgProviderIdRaw == value)
                {
                    return;
                }

                this._orgProviderIdRaw = value;
            }
        }

        public PractitionerDetailPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribed here and removed in OnDisappearing, so alerts only appear while this page
            // is on screen. A message with no text falls back to a generic wording.
            MessagingCenter.Subscribe<UserAlertMessage>(this, UserAlertMessage.ErrorSubject.PhoneDialerError.ToString(), async (sender) => {
                await this.DisplayAlert("Error dialing number", sender.Message ?? "There was an error dialing this number.", "OK");
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<UserAlertMessage>(this, UserAlertMessage.ErrorSubject.PhoneDialerError.ToString());
        }

        protected override async System.Threading.Tasks.Task LoadDataAsync()
        {
            // With no id or no provider-directory service id, nothing is loaded and the current
            // BindingContext stays as it is.
            if (string.IsNullOrEmpty(this._orgProviderIdRaw) || !ServiceHelper.ProvDirServiceId.HasValue)
            {
                return;
            }
            ProviderSearchRequest searchRequest = new ProviderSearchRequest();
            searchRequest.AddUpdateSearchModifier("orgproviderid", this._orgProviderIdRaw);
            searchRequest.isView = true;
            searchRequest.flatten = false;
            SearchResponse<PractitionerRecord> result = await ApiManager.ProviderDirectory.SearchPractitionersAsync(searchRequest, ServiceHelper.ProvDirServiceId.Value);
            // An empty result also leaves the BindingContext unchanged; only the first record is
            // ever shown.
            if (result.Records.Count <= 0)
            {
                return;
            }
            PractitionerRecord practitionerRecord = result.Records[0];
            this.BindingContext = new PractitionerDetailViewModel(practitionerRecord);

            // The view event is recorded only after a record has been bound.
            Analytics.TrackEvent("ProviderDirectory.Practitioner.Detail.Viewed", practitionerRecord.AnalyticsProperties);            
        }
    }
}
