/*
 * Holds the member's ContactProfile for the contact options page and saves it through the profile
 * API of the ProfileV2 service. UpdateContactCommand runs UpdateContact under ErrorHandlingPage's
 * loader. A null reply shows the API's error text or a stock message, and any other reply replaces
 * ContactProfile. The Prevent and Hide flags are read from the service settings on every get.
 */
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
    /// The member's contact numbers and the channels the plan may use. Saving sends the whole
    /// contact profile; the server's reply replaces it, and an email the server rejects shows its
    /// EmailAddressException under the email field.
    /// </summary>
    public class ContactOptionsViewModel : BaseViewModel
    {
        private readonly IPageDialogService _alertService;

        private readonly MobileService _profileService;

        /// <summary>
        /// Set directly in the constructor with no notice. After that, it changes only through the
        /// private setter.
        /// </summary>
        private ContactProfile _contactProfile;

        private static ProfileApiManager ProfileApi => HxContext.Current.ApiManager.Profile;

        public ContactOptionsViewModel(ContactProfile contactProfile, IPageDialogService alertService)
        {
            _contactProfile = contactProfile;
            _alertService = alertService;
            _profileService = ServiceHelper.GetService(MobileServiceType.ProfileV2);
            // The command can run only while there is a profile to send.
            UpdateContactCommand = new Command(async () => await UpdateContact(), () => ContactProfile != null);
        }

        public ContactProfile ContactProfile
        {
            get => _contactProfile;
            private set
            {
                // SetProperty returns true only when the value actually changed. Only then is
                // EmailAddressException announced too, because it is read from the profile and has
                // no field of its own.
                if (SetProperty(ref _contactProfile, value))
                    OnPropertyChanged(nameof(EmailAddressException));
            }
        }

        public string EmailAddressException => ContactProfile?.EmailAddressException;

        /// <summary>
        /// Profile service settings ("true"): SVC_PROFILE_PREVENT_EMAIL_UPDATE,
        /// SVC_PROFILE_PREVENT_VOICE_UPDATE and SVC_PROFILE_PREVENT_FAX_UPDATE make the field
        /// read-only; SVC_PROFILE_HIDE_TEXT_SMS hides the text message block.
        /// </summary>
        public bool PreventEmailUpdate => ProfileSetting("SVC_PROFILE_PREVENT_EMAIL_UPDATE");

        public bool PreventVoiceNumberUpdate => ProfileSetting("SVC_PROFILE_PREVENT_VOICE_UPDATE");

        public bool PreventFaxNumberUpdate => ProfileSetting("SVC_PROFILE_PREVENT_FAX_UPDATE");

        public bool HideTextSMSPreference => ProfileSetting("SVC_PROFILE_HIDE_TEXT_SMS");

        public Command UpdateContactCommand { get; }

        /// <summary>
        /// A null service, null settings or a null setting value all read as false, so the fields
        /// stay editable and the text block stays shown.
        /// </summary>
        private bool ProfileSetting(string name) => _profileService?.Service.Settings?.GetBoolOrNull(name) ?? false;

        private async Task UpdateContact()
        {
            // The request is built from the profile as it stands before the loader starts.
            var request = new ContactProfileUpdateRequest(ContactProfile);
            ContactProfile updated = null;

            // When ShowLoaderAsync returns false, the save ends here, and this method shows no
            // message of its own.
            if (!await ErrorHandlingPage.ShowLoaderAsync(async () => {
                updated = await ProfileApi.UpdateContactProfile(_profileService.Service.ServiceID, request);
            })) return;

            // A null reply counts as a failed save. The API manager's exception is taken with
            // PopApiException, and its ErrorMessageBody replaces the stock message when it has
            // visible text.
            if (updated == null)
            {
                var message = HxResources.ContactOptionsSaveError;
                var exception = ProfileApi.PopApiException();
                if (!string.IsNullOrWhiteSpace(exception?.ErrorMessageBody))
                    message = exception.ErrorMessageBody;

                await _alertService.Alert(HxResources.DialogErrorTitle, message, HxResources.OkText);
                return;
            }

            // The setter announces both ContactProfile and EmailAddressException, so the field
            // error shows at once.
            ContactProfile = updated;

            // A reply that carries an email exception gets no snackbar, and the text under the
            // email field is the only feedback.
            if (string.IsNullOrWhiteSpace(EmailAddressException))
                await MaterialDialog.Instance.SnackbarAsync(HxResources.ContactOptionsSaveSuccess);
        }
    }
}
