/*
 * Builds the settings landing screen: a fixed set of navigation links, a list of express-request
 * processes taken from profile settings, and profile details for the user header. The constructor
 * reads the tab suppression setting once and hands it to each link, and each link then decides its
 * own visibility. LoadProfileExr must be called separately to fill the process list. Properties
 * raise change notifications through the PropertyChanged weaver attribute, not hand-written
 * setters.
 */
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.RoutingCards;
using RalneNix.Properties;
using Newtonsoft.Json;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Settings
{
	[AddINotifyPropertyChangedInterface]
	public class SettingsLandingViewModel
	{
		private const string IconEmail2 = "\ue931";
		private const string IconAccountAccess = "\ue902";
		private const string IconEditContact = "\ue92c";
		private const string IconLogout = "\ue99e";

		private List<SettingsLink> _settingsLinks;
		/// <summary>
		/// Has no setter, so the link set is fixed after construction.
		/// </summary>
		public List<SettingsLink> SettingsLinks
		{
			get { return _settingsLinks; }
		}

		/// <summary>
		/// A new filtered list is built on every read, so it shows IsVisible as it is at that
		/// moment.
		/// </summary>
		public List<SettingsLink> VisibleSettingsLinks
		{
			get { return SettingsLinks.Where(link => link.IsVisible).ToList(); }
		}

		#region Properties

		public RangedObservableCollection<ExpressRequest> ExrProcesses { get; set; } = new RangedObservableCollection<ExpressRequest>();

		private IShellNavigationService _navService;

		/// <summary>
		/// Stays false until LoadProfileExr finds at least one process.
		/// </summary>
		public bool PartitionVisiblity { get; set; }

		private MobileService _profileService { get; }

		#endregion

		public SettingsLandingViewModel()
		{
			_navService = DependencyService.Get<IShellNavigationService>();

			_profileService = ServiceHelper.GetService(MobileServiceType.ProfileV2);

			OnPress = new Command<string>(async processId => await GoToExrFormPageAsync(processId));

			OnChangePofilePress = new Command(async () => await GoToProfileSelectorAsync());

			// If the profile service is absent, visibilitySetting is null and every link stays
			// visible.
			var visibilitySetting = _profileService?.Service.Settings.FirstOrDefault(s => s.Name == "SVC_PROFILE_TABSUPPRESS");

			var suppressions = visibilitySetting?.Value.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

			_settingsLinks = new List<SettingsLink>
			{
				new SettingsLink(_navService)
				{
					Title = HxResources.AccountInfoTitle,
					Route = Routes.AccountInfoFullPath,
					IconGlyph = IconEmail2,
					VisibilitySetting = visibilitySetting,
					Type = SettingsLinkType.Account,
				},
				new SettingsLink(_navService)
				{
					Title = HxResources.ContactOptionsTitle,
					Route = Routes.ContactOptionsFullPath,
					IconGlyph = IconEditContact,
					Type = SettingsLinkType.Contact,
					VisibilitySetting = visibilitySetting,
				},
				new SettingsLink(_navService)
				{
					Title = HxResources.SecurityTitle,
					Route = Routes.SecurityFullPath,
					IconGlyph = IconAccountAccess,
					Type = SettingsLinkType.Security,
					VisibilitySetting = visibilitySetting,
				},
				new SettingsLink(_navService)
				{
					Title = HxResources.SettingsLogoutLabel,
					Route = Routes.LogoutFullPath,
					IconGlyph = IconLogout,
					Type = SettingsLinkType.Logout,
				},
			};

			// This runs only after all four links are built, because each link tests its own Type
			// against the setting. The logout link has no VisibilitySetting, so it returns early
			// and is always shown.
			_settingsLinks.ForEach(l => l.DetermineVisiblity());

			if (UseProfileSelector)
			{
				var currentProfile = HxContext.Current.ProfileManager.CurrentDisplayItem;

				UserName = currentProfile.MenuTitle;
				UserType = currentProfile.MenuDescription;

				// The profile-selector text wins when both site flags are on. When neither is on,
				// UserButtonText stays null.
				if (HxContext.Current.SiteSettings.ProfileSelectorEnabled)
				{
					UserButtonText = App.GetString("OtherProfileSelectorButtonText");
				}
				else if (HxContext.Current.SiteSettings.ResponsiblePartyEnabled)
				{
					UserButtonText = App.GetString("OtherResponsiblePartySelectorButtonText");
				}
			}
		}

		public async Task GoToExrFormPageAsync(string processId)
		{
			// A null process id is ignored; an empty string still navigates.
			if (processId == null)
				return;

			await _navService.GoToPageAsync(Routes.MessageSendFullPathWithParams, processId);
		}

		public async Task GoToProfileSelectorAsync()
		{
			await _navService.GoToPageAsync(Routes.ProfileFullPath);
		}

		/// <summary>
		/// Clears first, so a missing service, setting list or PROFILE_EXR_PROCESSES entry leaves
		/// the list empty. Those early returns skip the last line, so PartitionVisiblity keeps its
		/// earlier value. The setting value is read as a JSON array of ExpressRequest.
		/// </summary>
		public void LoadProfileExr()
		{
			ExrProcesses.Clear();

			var keyValues = _profileService?.Service.Settings;

			if (keyValues == null) return;

			var value = keyValues.FirstOrDefault(x => x.Name == "PROFILE_EXR_PROCESSES")
				?.Value;

			if (value == null) return;

			var processes = JsonConvert.DeserializeObject<List<ExpressRequest>>(value);

			ExrProcesses.AddRange(processes);

			PartitionVisiblity = ExrProcesses.Any();
		}

		#region Page Commands

		public ICommand OnPress { get; private set; }

		#endregion

		/// <summary>
		/// Returns false when there is no profile manager, which skips the header setup in the
		/// constructor.
		/// </summary>
		public bool UseProfileSelector => HxContext.Current.ProfileManager?.UseProfileSelector ?? false;

		#region User info

		public string UserName { get; private set; }

		public string UserType { get; private set; }

		public string UserButtonText { get; private set; }

		public ICommand OnChangePofilePress { get; private set; }

		#endregion
	}
}
