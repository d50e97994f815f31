/*
 * A base view model that tracks one selected eligibility record and derives display state from it.
 * Setting CurrentRecord recomputes IsAuthorized and HasMemberData, and each of those recomputes
 * EmptyRecordsMessage and CanDisplay, so the flags follow whatever record is current. Records
 * arrive through RefreshWithLoadingOverlay, which is called by the OnMemberSelected delegate or by
 * a MessagingCenter subscription and wraps RefreshViewDataFromModel between CompletedLoading false
 * and true. Subclasses override RefreshViewDataFromModel, HasRequiredMemberData and the change
 * hooks to load and check their own data.
 */
using RalneNix.AppShell.ViewModels;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Pages;
using RalneNix.Properties;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Member
{
   /// <summary>
   /// This is our derived class from BaseViewModel for view models that require the concept of a current member and family (AKA - all of our forms).
   /// It will wire up all the required plumbing for the member selector control, which is required on all of our member screens.
   /// 
   /// WHAT IT DOES
   /// Ensures that you have CurrentRecord (EligibilityRecord) and Family (IList of EligibilityRecord) properties on your ViewModel.
   /// Automatically listens to the global MemberSelectedEvent and updates properties accordingly.
   /// 
   /// HOW TO USE
   /// To use this ViewModel, simply derive your view model from this class.
   /// </summary>
   public abstract class BaseMemberDrivenViewModel : BaseViewModel, IMemberDrivenViewModel
   {
      private Func<EligibilityRecord, Task> onMemberSelected;

      public Func<EligibilityRecord, Task> OnMemberSelected
      {
         get { return onMemberSelected; }

         set 
         { 
            if (Equals(onMemberSelected, value))
               return; 

            onMemberSelected = value; 
            OnPropertyChanged(nameof(OnMemberSelected));
         }
      }


      private EligibilityRecord currentRecord;

      public EligibilityRecord CurrentRecord
      {
         get { return currentRecord; }

         set
         {
            if (Equals(currentRecord, value))
               return;

            currentRecord = value;
            // The hook runs before this notification, so IsAuthorized, HasMemberData, CanDisplay
            // and EmptyRecordsMessage all raise their change notifications before CurrentRecord's
            // own.
            OnCurrentRecordChanged();
            OnPropertyChanged(nameof(CurrentRecord));
         }
      }

      private bool canDisplay;

      public bool CanDisplay
      {
         get { return canDisplay; }

         set
         {
            if (canDisplay == value)
               return;

            canDisplay = value;
            OnPropertyChanged(nameof(CanDisplay));
         }
      }

      private bool completedLoading;

      public bool CompletedLoading
      {
         get { return completedLoading; }

         set
         {
            if (completedLoading == value)
               return;

            completedLoading = value;
            // CompletedLoading feeds only EmptyRecordsMessage, not CanDisplay, so a record can be
            // displayable while loading is still in progress.
            OnCompletedLoadingChanged();
            OnPropertyChanged(nameof(CompletedLoading));
         }
      }

      private string emptyRecordsMessage;

      public string EmptyRecordsMessage
      {
         get { return emptyRecordsMessage; }

         set
         {
            if (string.Equals(emptyRecordsMessage, value))
               return;

            emptyRecordsMessage = value;
            OnPropertyChanged(nameof(EmptyRecordsMessage));
         }
      }

      private bool isAuthorized;

      public bool IsAuthorized
      {
         get { return isAuthorized; }

         set
         {
            if (isAuthorized == value)
               return;

            isAuthorized = value;
            OnIsAuthorizedChanged();
            OnPropertyChanged(nameof(IsAuthorized));
         }
      }

      private bool hasMemberData;

      public bool HasMemberData
      {
         get { return hasMemberData; }

         set
         {
            if (hasMemberData == value)
               return;

            hasMemberData = value;
            OnHasMemberDataChanged();
            OnPropertyChanged(nameof(HasMemberData));
         }
      }

      private IList<EligibilityRecord> family;

      public IList<EligibilityRecord> Family
      {
         get { return family; }

         set
         {
            if (Equals(family, value))
               return;

            family = value;
            OnFamilyChanged();
            OnPropertyChanged(nameof(Family));
         }
      }

      /// <summary>
      /// The service setting is upper-cased before matching, so "altMemberId" returns AltMemberID;
      /// a null setting or any unrecognized value falls through to MemberID, and with no current
      /// record the result is an empty string.
      /// </summary>
      protected string GetCurrentRecordIdentifier(Service service)
      {
         if (CurrentRecord == null)
            return string.Empty;

         switch (service.GetMemberIdentifierSetting()?.ToUpper())
         {
            case "SSN":
               return CurrentRecord.SSN;

            case "ALTMEMBERID":
               return CurrentRecord.AltMemberID;

            case "MEMBERID":
            default:
               return CurrentRecord.MemberID;
         }
      }

      /// <summary>
      /// The base rule accepts any non-null record; overrides can demand more. The result is
      /// re-evaluated only when CurrentRecord changes.
      /// </summary>
      protected virtual bool HasRequiredMemberData()
      {
         return CurrentRecord != null;
      }

      private bool IsCurrentRecordAuthorized()
      {
         // A null record yields false, so having no record counts as not authorized.
         return CurrentRecord?.IsAuthorizedToView ?? false;
      }

      private bool IsDisplayableState()
      {
         return HasMemberData && IsAuthorized;
      }

      private string GenerateEmptyMessage()
      {
         // The authorization check comes first, so an unauthorized record still loading shows the
         // not-authorized text rather than the no-data text; an empty string means nothing is
         // missing.
         if (!IsAuthorized)
            return HxResources.MdsNotAuthorizedMsg;

         if (!HasMemberData || !CompletedLoading)
            return HxResources.MdsNoDataMsg;

         return string.Empty;
      }

      protected BaseMemberDrivenViewModel()
      {
         // The default delegate refreshes with the loader overlay, while the messaging
         // subscription below passes true and skips it.
         OnMemberSelected = async (record) =>
         {
            await RefreshWithLoadingOverlay(record);
         };

         // Handle the generic selected member event when it happens
         MessagingCenter.Subscribe<MemberSelectorViewModel, EligibilityRecord>(this, MemberSelectorViewModel.MemberSelectedEvent, async (sender, selectedMember) =>
        {
           await RefreshWithLoadingOverlay(selectedMember, true);
        });

         // Because this runs in the base constructor, an overridden OnFamilyChanged executes
         // before the derived constructor body has run; a null context list leaves the hook
         // uncalled, since it equals the initial null.
         Family = HxContext.Current.UserEligibilityRecords;  // We will always have the family from the context
      }

      // Common wiring for setting up the UI before calling our async operation
      public async Task RefreshWithLoadingOverlay(EligibilityRecord record, bool disableLoadingSpinner = false)
      {
         // Setting this false first switches an authorized view's EmptyRecordsMessage to the
         // no-data text for the duration of the refresh.
         CompletedLoading = false;

         Task refreshTask = disableLoadingSpinner
            ? RefreshViewDataFromModel(record)
            : ErrorHandlingPage.ShowLoaderAsync(async () => { await RefreshViewDataFromModel(record); });

         await refreshTask;

         // If the refresh throws, this line is not reached and CompletedLoading stays false.
         CompletedLoading = true;
      }

      /// <summary>
      /// The base only assigns the record, which drives the whole flag cascade; an override that
      /// loads data without setting CurrentRecord or calling base leaves the flags unchanged.
      /// </summary>
      protected virtual Task RefreshViewDataFromModel(EligibilityRecord record)
      {
         CurrentRecord = record;
         return Task.FromResult(CurrentRecord);
      }

      protected virtual void OnCurrentRecordChanged()
      {
         IsAuthorized = IsCurrentRecordAuthorized();
         HasMemberData = HasRequiredMemberData();
      }

      protected void OnIsAuthorizedChanged()
      {
         EmptyRecordsMessage = GenerateEmptyMessage();
         // CanDisplay is true only when the record is authorized and has the required data.
         CanDisplay = IsDisplayableState();
      }

      protected void OnHasMemberDataChanged()
      {
         EmptyRecordsMessage = GenerateEmptyMessage();
         CanDisplay = IsDisplayableState();
      }

      protected void OnCompletedLoadingChanged()
      {
         EmptyRecordsMessage = GenerateEmptyMessage();
      }

      protected virtual void OnFamilyChanged()
      {

      }

      public void ShowNoDataMessage()
      {
         // A new blank record is non-null, so the base HasRequiredMemberData passes; the message
         // is set last so it overrides whatever the cascade and the CompletedLoading setter
         // computed.
         CurrentRecord = new EligibilityRecord();
         CompletedLoading = true;
         EmptyRecordsMessage = HxResources.MdsNoDataMsg;
      }
   }
}
