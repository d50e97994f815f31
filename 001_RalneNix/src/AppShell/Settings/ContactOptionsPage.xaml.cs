/*
 * Shows contact options in settings: loading records an analytics event, fetches the contact
 * profile for the profile service's ID, then binds a view model built from it.
 */
using System;
using System.Threading.Tasks;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Settings;
using RalneNix.AppShell.ViewModels;
using RalneNix.Models;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactOptionsPage : BaseShellPage
    {
        private MobileService ProfileService { get; }
        public ContactOptionsPage()
        {
            InitializeComponent();
            // Resolved once here so that every later load can use this service's ID.
            ProfileService = ServiceHelper.GetService(MobileServiceType.ProfileV2);
        }
        protected override async Task LoadDataAsync()
        {
            Analytics.TrackEvent("Settings.ContactOptions.Viewed");
            var profile = await ApiManager.Profile.GetContactProfile(ProfileService.Service.ServiceID);
            // Each load replaces the binding context with a fresh view model, which also receives
            // this page.
            BindingContext = new ContactOptionsViewModel(profile, this);
        }
    }
}
