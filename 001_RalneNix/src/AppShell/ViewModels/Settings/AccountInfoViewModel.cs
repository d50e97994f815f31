using System.Linq;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Settings;
using RalneNix.Pages;
using RalneNix.Properties;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;

namespace RalneNix.AppShell.ViewModels.Settings
{
    /// <summary>
    /// The member's basic profile on the account info page: names, username, email and the
    /// address of the signed-in member's eligibility record. Saving sends the username (only when
    /// the profile service allows it) and the email.
    /// </summary>
    public class AccountInfoViewModel : BaseViewModel
    {
        private readonly IPageDialogService _alertService;

        private readonly MobileService _profileService;

        private static ProfileApiManager ProfileApi => HxContext.Current.ApiManager.Profile;

        public AccountInfoViewModel(Profile userProfile, IPageDialogService alertService)
        {
            UserProfile = userProfile;
            _alertService = alertService;
            _profileService = ServiceHelper.GetService(MobileServiceType.ProfileV2);
            CurrentUserRecord = HxContext.Current.UserEligibilityRecords.FirstOrDefault(record => record.IsCurrentUser);
            UpdateAcctInfoCommand = new Command(async () => await UpdateAcctInfo(), () => UserProfile != null);
        }

        public Profile UserProfile { get; }

        public EligibilityRecord CurrentUserRecord { get; }

        /// <summary>
        /// Profile service setting SVC_PROFILE_ALLOW_USERNAME_UPDATE ("true"): the username is an
        /// entry and is sent on save; otherwise it is a label and left out of the request.
        /// </summary>
        public bool AllowUsernameUpdate => ProfileSetting("SVC_PROFILE_ALLOW_USERNAME_UPDATE");

        /// <summary>
        /// Profile service setting SVC_PROFILE_PREVENT_EMAIL_UPDATE ("true"): the email is read-only.
        /// </summary>
        public bool PreventEmailUpdate => ProfileSetting("SVC_PROFILE_PREVENT_EMAIL_UPDATE");

        public Command UpdateAcctInfoCommand { get; }

        private bool ProfileSetting(string name) => _profileService?.Service.Settings?.GetBoolOrNull(name) ?? false;

        private async Task UpdateAcctInfo()
        {
            var request = new ProfileUpdateRequest(UserProfile.Username, UserProfile.EmailAddress, AllowUsernameUpdate);
            var saved = false;

            if (!await ErrorHandlingPage.ShowLoaderAsync(async () => {
                saved = await ProfileApi.UpdateProfileBasic(_profileService.Service.ServiceID, request);
            })) return;

            if (saved)
            {
                await MaterialDialog.Instance.SnackbarAsync(HxResources.AccountInfoSaveSuccess);
                return;
            }

            // The API's own error text is shown when it has one.
            var message = HxResources.AccountInfoSaveError;
            var exception = ProfileApi.PopApiException();
            if (!string.IsNullOrWhiteSpace(exception?.ErrorMessageBody))
                message = exception.ErrorMessageBody;

            await _alertService.Alert(HxResources.DialogErrorTitle, message, HxResources.OkText);
        }
    }
}
