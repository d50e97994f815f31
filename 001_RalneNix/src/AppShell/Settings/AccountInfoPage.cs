/*
 * Shows account details in settings: on load it logs a view event, fetches the basic profile for
 * the profile service's ID, and binds it through a view model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RalneNix.AppShell.ViewModels;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Settings;

using XF.Material.Forms.UI;

using Microsoft.AppCenter.Analytics;
using System.Threading.Tasks;

namespace RalneNix.AppShell.Settings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountInfoPage : BaseShellPage
	{

		private Models.MobileService ProfileService { get; }

		public AccountInfoPage ()
		{
			InitializeComponent ();
			// Resolved once here so that LoadDataAsync can read its service ID whenever the base
			// page loads data.
			ProfileService = ServiceHelper.GetService(Models.MobileServiceType.ProfileV2);
		}

		protected override async Task LoadDataAsync()
		{
			Analytics.TrackEvent("Settings.AccountInfo.Viewed");

			/// Get basic user profile
			var userProfile = await this.ApiManager.Profile.GetProfileBasic(ProfileService.Service.ServiceID);

			///Assign profile to page context
			BindingContext = new AccountInfoViewModel(userProfile, this);
		}
	}
}
