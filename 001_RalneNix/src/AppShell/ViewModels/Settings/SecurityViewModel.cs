/*
 * View model for a security settings screen. It holds the current, new and confirmation passwords
 * and three security question slots, loads the question list and previous answers from the profile
 * API, and sends one combined update. It also manages a biometric sign-in switch. Every password
 * or answer setter raises a change for PasswordRequired, so the screen re-checks that rule on each
 * edit. LoadData has to finish before saving, toggling or removing biometrics, because those paths
 * read the answer slots and biometric objects it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Settings;
using RalneNix.Pages;
using RalneNix.Properties;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs;

namespace RalneNix.AppShell.ViewModels.Settings
{
  public class SecurityViewModel : BaseViewModel
  {
    private string _currentPassword;
    private string _newPassword = string.Empty;
    private string _verifyNewPassword = string.Empty;

    public string CurrentPassword
    {
      get => _currentPassword;
      set
      {
        // Ordinal comparison skips the notifications when the text is unchanged.
        if (string.Equals(_currentPassword, value, StringComparison.Ordinal))
          return;

        _currentPassword = value;
        OnPropertyChanged(nameof(PasswordRequired));
        OnPropertyChanged();
      }
    }

    public string NewPassword
    {
      get => _newPassword;
      set
      {
        if (string.Equals(_newPassword, value, StringComparison.Ordinal))
          return;

        _newPassword = value;
        OnPropertyChanged(nameof(PasswordRequired));
        OnPropertyChanged();
      }
    }

    public string VerifyNewPassword
    {
      get => _verifyNewPassword;
      set
      {
        if (string.Equals(_verifyNewPassword, value, StringComparison.Ordinal))
          return;

        _verifyNewPassword = value;
        OnPropertyChanged(nameof(PasswordRequired));
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// True only when CurrentPassword is blank and something else has been entered: new or
    /// confirmation text, or any answer slot with a selected question or answer text. For example,
    /// NewPassword "abc" with a blank current password gives !(false &amp;&amp; …) &amp;&amp; true,
    /// which is true. Because LoadData gives each previously answered slot a selected question,
    /// this stays true until the current password is typed.
    /// </summary>
    public bool PasswordRequired =>
      !((string.IsNullOrWhiteSpace(NewPassword) &&
         string.IsNullOrWhiteSpace(VerifyNewPassword)) &&
        ((string.IsNullOrWhiteSpace(UserSecurityAnswer1?.SelectedQuestion?.QuestionId.ToString()) &&
          string.IsNullOrWhiteSpace(UserSecurityAnswer1?.AnswerText)) &&
         (string.IsNullOrWhiteSpace(UserSecurityAnswer2?.SelectedQuestion?.QuestionId.ToString()) &&
          string.IsNullOrWhiteSpace(UserSecurityAnswer2?.AnswerText)) &&
         (string.IsNullOrWhiteSpace(UserSecurityAnswer3?.SelectedQuestion?.QuestionId.ToString()) &&
          string.IsNullOrWhiteSpace(UserSecurityAnswer3?.AnswerText)))) &&
      string.IsNullOrWhiteSpace(CurrentPassword);

    public Command UpdateSecuritySettingsCommand { get; }
    public Command RemoveBiometricCommand { get; }

    /// <summary>
    /// Resolved from ServiceHelper as the ProfileV2 service, and used only for its ServiceID when
    /// saving. Loading uses _profileServiceId instead.
    /// </summary>
    private MobileService ProfileService { get; }

    private List<SecurityQuestion> _allQuestions;
    
    public List<SecurityQuestion> AllQuestions
    {
      get => _allQuestions;
      set
      {
        if (Equals(_allQuestions, value))
          return;
        
        _allQuestions = value;
        OnPropertyChanged(nameof(AllQuestions));
      }
    }

    private UserSecurityAnswer _userSecurityAnswer1;
    private UserSecurityAnswer _userSecurityAnswer2;
    private UserSecurityAnswer _userSecurityAnswer3;

    public UserSecurityAnswer UserSecurityAnswer1
    {
      get => _userSecurityAnswer1;

      set
      {
        if (Equals(_userSecurityAnswer1, value))
          return;

        _userSecurityAnswer1 = value;
        OnPropertyChanged(nameof(PasswordRequired));
        OnPropertyChanged();
      }
    }

    public UserSecurityAnswer UserSecurityAnswer2
    {
      get => _userSecurityAnswer2;

      set
      {
        if (Equals(_userSecurityAnswer2, value))
          return;

        _userSecurityAnswer2 = value;
        OnPropertyChanged(nameof(PasswordRequired));
        OnPropertyChanged();
      }
    }

    public UserSecurityAnswer UserSecurityAnswer3
    {
      get => _userSecurityAnswer3;

      set
      {
        if (Equals(_userSecurityAnswer3, value))
          return;

        _userSecurityAnswer3 = value;
        OnPropertyChanged(nameof(PasswordRequired));
        OnPropertyChanged();
      }
    }

    public string BiometricLabel => BiometricAuthentication?.SettingsText;
    /// <summary>
    /// Biometrics are offered only when the context enables them and the session is not an imitated
    /// login.
    /// </summary>
    public bool DisplayBiometricsSettings => HxContext.Current.BiometricAuthEnabled 
      && !HxContext.Current.IsImitatedLogin;

    private bool _isBiometricEnabled;

    public bool IsBiometricEnabled
    {
      get => _isBiometricEnabled;
      set
      {
        if (_isBiometricEnabled == value)
          return;

        _isBiometricEnabled = value;
        OnPropertyChanged(nameof(IsBiometricEnabled));
      }
    }

    private IBiometricAuthentication _biometricAuthentication;

    private IBiometricAuthentication BiometricAuthentication
    {
      get => _biometricAuthentication;
      set
      {
        if (Equals(_biometricAuthentication, value))
          return;

        _biometricAuthentication = value;
        OnPropertyChanged(nameof(BiometricLabel));
        OnPropertyChanged();
      }
    }

    private BiometricUserSettings _biometricUserSettings;

    private BiometricUserSettings BiometricUserSettings
    {
      get => _biometricUserSettings;
      set
      {
        if (Equals(_biometricUserSettings, value))
          return;

        _biometricUserSettings = value;
        OnPropertyChanged(nameof(BiometricUserSettings));
      }
    }

    private IPageDialogService AlertService { get; }

    /// <summary>
    /// Read from the current context on each access instead of being cached.
    /// </summary>
    private static ProfileApiManager ProfileApi => HxContext.Current.ApiManager.Profile;
    private readonly Guid _profileServiceId;
    public SecurityViewModel(Guid profileServiceId, IPageDialogService alertService)
    {
      _profileServiceId = profileServiceId;
      AlertService = alertService;
      UpdateSecuritySettingsCommand = new Command(async () => { await UpdateSecuritySettings(); });
      RemoveBiometricCommand = new Command(RemoveBiometricSettings);
      ProfileService = ServiceHelper.GetService(MobileServiceType.ProfileV2);
    }

    public async Task LoadData()
    {
      // Answered questions are matched by position. Entries 0, 1 and 2 fill slots 1 to 3, and each
      // is looked up by id in the full list. A missing entry or unmatched id leaves that slot with
      // a null question.
      var securityQuestions = await ProfileApi.GetProfileSecurity(_profileServiceId);
      var answeredQuestions = await ProfileApi.GetProfileSecurityAnswered(_profileServiceId);
      var first = securityQuestions
        ?.FirstOrDefault(question => question.QuestionId == answeredQuestions
                                             .ElementAtOrDefault(0)?.QuestionId);
      var second = securityQuestions
        ?.FirstOrDefault(question => question.QuestionId == answeredQuestions
                                             .ElementAtOrDefault(1)?.QuestionId);
      var third = securityQuestions
        ?.FirstOrDefault(question => question.QuestionId == answeredQuestions
                                             .ElementAtOrDefault(2)?.QuestionId);

      // AllQuestions is assigned before the slots, so the pickers have their item list when the
      // selections arrive.
      AllQuestions = securityQuestions;
      UserSecurityAnswer1 = new UserSecurityAnswer(first);
      UserSecurityAnswer2 = new UserSecurityAnswer(second);
      UserSecurityAnswer3 = new UserSecurityAnswer(third);
      
      if (DisplayBiometricsSettings)
      {
        // The platform-specific biometric implementation is resolved through the Xamarin.Forms
        // DependencyService.
        var biometricAuthentication = DependencyService.Get<IBiometricAuthentication>();
        var biometricUserSettings = new BiometricUserSettings(HxContext.Current.Username);
        await InitBiometricSettings(biometricAuthentication, biometricUserSettings);
      }
    }

    private void RemoveBiometricSettings()
    {
      Analytics.TrackEvent("Settings.Security.Biometric.Updated");
      // Clears the saved per-user settings and flags the context, so other code can act on the
      // removal.
      BiometricUserSettings.RemoveFromStorage();
      HxContext.Current.RemoveBiometricSetting = true;
    }

    private async Task UpdateSecuritySettings()
    {
      Analytics.TrackEvent("Settings.Security.Updated");

      // Re-raising the notification lets the bound view show the required-password hint again.
      // Nothing is sent to the API.
      if (PasswordRequired)
      {
        OnPropertyChanged(nameof(PasswordRequired));
        return;
      }
      
      // Only slots with a selected question are sent, so zero to three answers may go in the
      // request.
      var provided = new List<UserSecurityAnswer>();

      if (!string.IsNullOrWhiteSpace(UserSecurityAnswer1?.SelectedQuestion?.QuestionId.ToString()))
        provided.Add(UserSecurityAnswer1);

      if (!string.IsNullOrWhiteSpace(UserSecurityAnswer2?.SelectedQuestion?.QuestionId.ToString()))
        provided.Add(UserSecurityAnswer2);
      
      if (!string.IsNullOrWhiteSpace(UserSecurityAnswer3?.SelectedQuestion?.QuestionId.ToString()))
        provided.Add(UserSecurityAnswer3);
      
      var answers = provided?
        .Select(answer => new UserAnswer
        {
          QuestionId = answer.SelectedQuestion.QuestionId, Answer = answer.AnswerText
        }).ToList();
      
      // All three password fields are passed as they stand, including empty strings when only
      // answers changed.
      var request = new SecurityUpdateRequest()
      {
        OldPassword = CurrentPassword, NewPassword = NewPassword,
        NewPasswordConfirmed = VerifyNewPassword, SecurityQuestionAnswers = answers
      };
      
      string result = null;
      
      // If the loader reports failure, the method stops here with no alert of its own.
      if (!await ErrorHandlingPage.ShowLoaderAsync(async () => {
        result = await ProfileApi.SecurityUpdate(ProfileService.Service.ServiceID, request);
      })) return;

      // A null result means the update failed. The message body of a popped API exception is shown
      // when present, and the generic save error otherwise.
      if (result is null)
      {
        var message = HxResources.SecuritySaveError;
        var exception = ProfileApi.PopApiException();
        if (exception != null && !string.IsNullOrWhiteSpace(exception.ErrorMessageBody))
          message = exception.ErrorMessageBody;

        await AlertService.Alert(HxResources.DialogErrorTitle, message, HxResources.OkText);
      }
      else
      {
        await MaterialDialog.Instance.SnackbarAsync(HxResources.SecuritySaveSuccess);
        // The slots are rebuilt from their selected question alone, the same way LoadData builds
        // them. The setters then raise PasswordRequired.
        UserSecurityAnswer1 = new UserSecurityAnswer(UserSecurityAnswer1.SelectedQuestion);
        UserSecurityAnswer2 = new UserSecurityAnswer(UserSecurityAnswer2.SelectedQuestion);
        UserSecurityAnswer3 = new UserSecurityAnswer(UserSecurityAnswer3.SelectedQuestion);
        // Resetting through the setters also notifies the view and re-evaluates PasswordRequired.
        CurrentPassword = "";
        NewPassword = "";
        VerifyNewPassword = "";
      }
    }
    private async Task InitBiometricSettings(IBiometricAuthentication biometricAuthentication, BiometricUserSettings biometricUserSettings)
    {
      BiometricAuthentication = biometricAuthentication;
      BiometricUserSettings = biometricUserSettings;
      // Stored settings must be read before Enabled is mirrored into the switch state.
      await BiometricUserSettings.ReadFromStorage();
      IsBiometricEnabled = BiometricUserSettings.Enabled;
    }

    /// <summary>
    /// This is an async void event handler, so exceptions after an await are not returned to the
    /// caller. An event whose value already matches the stored setting does nothing, so switching
    /// the control back to the stored state is ignored.
    /// </summary>
    public async void BiometricToggled(object sender, ActivatedEventArgs toggledEventArgs)
    {
      if (BiometricUserSettings.Enabled == toggledEventArgs.Value)
        return;

      // Enabling needs detected hardware. Setting IsBiometricEnabled back to false returns the
      // switch to off, which matches the stored state.
      if (toggledEventArgs.Value && !BiometricAuthentication.IsHardwareDetected)
      {
        IsBiometricEnabled = false;
        await AlertService.Alert(HxResources.DialogErrorTitle, HxResources.SecurityBiometricsNotSupported, HxResources.OkText);
        return;
      }

      // Hardware may be present but not set up on the device. The implementation supplies its own
      // error text for this case.
      if (toggledEventArgs.Value && !BiometricAuthentication.IsConfigured)
      {
        IsBiometricEnabled = false;
        await AlertService.Alert(HxResources.DialogErrorTitle, BiometricAuthentication.ConfigureErrorText, HxResources.OkText);
        return;
      }

      // The value is updated in memory and in the context before it is written to storage, so both
      // agree with the stored setting once the write completes.
      BiometricUserSettings.Enabled = toggledEventArgs.Value;
      HxContext.Current.BiometricUserSettingsEnabled = toggledEventArgs.Value;
      await BiometricUserSettings.WriteToStorage();
      await AlertService.Alert(HxResources.SuccessText, HxResources.SecurityBiometricsSuccess, HxResources.OkText);
    }
  }
}
