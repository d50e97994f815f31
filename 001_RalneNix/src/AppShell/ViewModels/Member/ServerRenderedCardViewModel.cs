/*
 * Shows a member ID card that the server renders, exposed as an image link. On refresh, after the
 * base class switches records, it takes the card link from a per-record cache or from the
 * eligibility API. Setting IdCardLink resets the loading state, and the image view later sets
 * CompletedLoading through OnSuccessLoadingCommand. CardType and IdCardService must be set before
 * a refresh, because the link request reads both. The save and email commands act on the current
 * link and service.
 */
using System;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Pages;
using RalneNix.Properties;
using XF.Material.Forms.UI.Dialogs.Configurations;
using MaterialDialog = XF.Material.Forms.UI.Dialogs.MaterialDialog;
using Xamarin.Forms;
using FFImageLoading.Args;
using RalneNix.Api;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class ServerRenderedCardViewModel : BaseMemberDrivenViewModel, IIdCardViewModel
    {
        private string _idCardName;
        private bool _isPdfCard;
        private string _cardType;
        private Service _idCardService;
        private readonly IdCardHelper _idCardHelper = new IdCardHelper();
        /// <summary>
        /// HxContext.Current is read when the instance is constructed, so the API manager must
        /// already exist at that point.
        /// </summary>
        private readonly EligibilityApiManager _eligibilityApiManager = HxContext.Current.ApiManager.Eligibility;

        public bool IsClientRenderedCard { get => false; }

        public string IdCardName
        {
            get => _idCardName;
            set
            {
                if (string.Equals(_idCardName, value, StringComparison.Ordinal))
                    return;
                _idCardName = value;
                OnPropertyChanged();
            }
        }

        public Command HandleIdCardSave { get; }
        public Command HandleEmailCard { get; }

        public bool IsPdfCard
        {
            get => _isPdfCard;
            set
            {
                if (_isPdfCard == value)
                    return;
                _isPdfCard = value;
                OnPropertyChanged();
            }
        }

        public string CardType
        {
            get => _cardType;
            set
            {
                if (string.Equals(_cardType, value, StringComparison.Ordinal))
                    return;
                _cardType = value;
                OnPropertyChanged(nameof(IsRedCard));
                OnPropertyChanged();
            }
        }

        public Service IdCardService
        {
            get => _idCardService;
            set
            {
                if (Equals(_idCardService, value))
                    return;
                _idCardService = value;
                OnPropertyChanged(nameof(HideSaveAndEmailButton));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Compares CardType without regard to case. It is read only after PullIdCardImageForRecord
        /// has checked that CardType is not empty.
        /// </summary>
        private bool IsRedCard => CardType.ToLower() == "redcard";

        private ResourceDictionary AppResources => Application.Current.Resources;

        /// <summary>
        /// Keyed by EligibilityRecord. Whatever the API returned is stored, null or empty included,
        /// and later refreshes for the same record reuse it without another request.
        /// </summary>
        private Dictionary<EligibilityRecord, string> CachedCardLinks { get; } = new Dictionary<EligibilityRecord, string>();

        private string _idCardLink;

        public string IdCardLink
        {
            get => _idCardLink;
            set
            {
                if (string.Equals(_idCardLink, value, StringComparison.Ordinal))
                    return;
                _idCardLink = value;
                // A new link invalidates the previous image. CompletedLoading stays false until
                // the image view reports success, and HasMemberData follows whether a link now
                // exists.
                ResetLoadingState();
                OnPropertyChanged();
            }
        }

        public Command<SuccessEventArgs> OnSuccessLoadingCommand { get; }

        /// <summary>
        /// Read from the service's HIDE_IDCARD_SAVEANDEMAIL setting. A missing service, settings
        /// object or key gives false, so the buttons are shown. The IdCardService setter raises the
        /// notification for this property.
        /// </summary>
        public bool HideSaveAndEmailButton => IdCardService?.Settings?.GetBoolOrNull("HIDE_IDCARD_SAVEANDEMAIL") ?? false;


        protected sealed override bool HasRequiredMemberData()
            => base.HasRequiredMemberData() && !string.IsNullOrEmpty(IdCardLink);

        private void ResetLoadingState()
        {
            CompletedLoading = false;
            HasMemberData = HasRequiredMemberData();
        }

        public ServerRenderedCardViewModel()
        {
            HandleIdCardSave = new Command(IDCardSaveButton_Clicked);
            HandleEmailCard = new Command(IDCardEmailButton_Clicked);
            OnSuccessLoadingCommand = new Command<SuccessEventArgs>(HandleImageLoadingSuccess);
        }

        protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
        {
            await base.RefreshViewDataFromModel(record);

            await PullIdCardImageForRecord(record);
        }

        private async Task PullIdCardImageForRecord(EligibilityRecord record)
        {
            // A link is fetched or reused only for an authorized record that has a card type. Any
            // other record clears IdCardLink.
            var isCardLinkCacheable = record != null && record.IsAuthorizedToView && !string.IsNullOrEmpty(CardType);

            if (isCardLinkCacheable && CachedCardLinks.ContainsKey(record))
            {
                IdCardLink = CachedCardLinks[record];
                return;
            }

            if (isCardLinkCacheable)
            {
                var parameters = new NameValueCollection();

                // Red cards are always requested as PNG at 144 dpi. IsPdfCard is forced to false
                // for them, so PDF_TO_PNG is never added.
                if (IsRedCard)
                {
                    IsPdfCard = false;

                    parameters.Add("rcimageformat", "png");
                    parameters.Add("rcimagedpi", "144");
                }

                if (IsPdfCard)
                {
                    parameters.Add("PDF_TO_PNG", "true");
                }

                // IdCardService must be non-null at this point, because its ServiceID and the
                // record identifier are both built from it.
                var cardLink = await _eligibilityApiManager.GetMemberIdCardLink(IdCardService.ServiceID, GetCurrentRecordIdentifier(IdCardService), parameters);

                // The & separator relies on the returned link already having a query string. For
                // example, "…?id=1" becomes "…?id=1&dispositionOverride=view".
                if (!string.IsNullOrWhiteSpace(cardLink))
                    cardLink += "&dispositionOverride=view";

                CachedCardLinks[record] = cardLink;
                IdCardLink = cardLink;

                // This raises the notification even when the setter returned early because the new
                // link equaled the current one.
                OnPropertyChanged(nameof(IdCardLink));

                // Only a fresh fetch waits five seconds and then resets the loading state again,
                // which sets CompletedLoading back to false. Cached links return earlier and skip
                // this step.
                await Task.Delay(5000);

                ResetLoadingState();
            }
            else
            {
                IdCardLink = null;
            }
        }

        private async void IDCardSaveButton_Clicked()
        {
            // Cancelling the confirmation stops the save.
            if (!await Application.Current.MainPage.DisplayAlert(HxResources.IdCardSaveDialogTitle, HxResources.IdCardSaveDialogMessage, HxResources.ConfirmText, HxResources.CancelText))
                return;

            // Runs the save behind the loader. The result text is shown only when the loader
            // reports success, while the analytics event is tracked after any confirmed attempt.
            var loaderResult = await ErrorHandlingPage.ShowLoaderAsync(async () => await SaveIdCard());

            if (loaderResult.Success)
            {
                await Application.Current.MainPage.DisplayAlert(HxResources.IdCardSaveDialogTitle, loaderResult.Value, HxResources.OkText);
            }

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("IdCard.Saved");
        }

        private async void IDCardEmailButton_Clicked()
        {
            var emailAddress = await MaterialDialog.Instance.InputAsync(HxResources.IdCardEmailDialogTitle,
                                                                  HxResources.IdCardEmailDialogMessage,
                                                                  inputPlaceholder: HxResources.IdCardEmailDialogInputPlaceholder,
                                                                  confirmingText: HxResources.IdCardEmailDialogSendLabel,
                                                                  dismissiveText: HxResources.IdCardEmailDialogCancelLabel,
                                                                  configuration: new MaterialInputDialogConfiguration
                                                                  {
                                                                      InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Email,
                                                                      TintColor = ((ColorManager)AppResources["ColorManager"]).AccentColor
                                                                  });
            // Blank or cancelled input sends nothing.
            if (string.IsNullOrWhiteSpace(emailAddress)) return;

            try
            {
                bool success = false;

                // The lambda captures success because the loader's own result is not used.
                await ErrorHandlingPage.ShowLoaderAsync(async () => success = await _eligibilityApiManager.EmailIdCard(IdCardService.ServiceID, GetCurrentRecordIdentifier(IdCardService), emailAddress));

                if (success)
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("IdCard.Emailed");
                    await MaterialDialog.Instance.SnackbarAsync(HxResources.IdCardEmailSuccess, 2750);
                }
                else
                {
                    await MaterialDialog.Instance.SnackbarAsync(HxResources.IdCardEmailFailure, HxResources.OkText, -1);
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported to App Center Crashes and shown with the same failure
                // text for 2750 ms.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                await MaterialDialog.Instance.SnackbarAsync(HxResources.IdCardEmailFailure, HxResources.OkText, 2750);
            }
        }

        private async Task<string> SaveIdCard()
        {
            // Task.Run keeps the synchronous save off the UI thread. Its boolean result becomes
            // the localized success or failure text.
            return await Task.Run(() => _idCardHelper.SaveIdCard(IdCardLink)) ? HxResources.SuccessText : HxResources.FailedText;
        }

        private void HandleImageLoadingSuccess(SuccessEventArgs e)
        {
            // Invoked by the image view once the card image loads. ResetLoadingState clears it
            // again.
            CompletedLoading = true;
        }
    }
}
