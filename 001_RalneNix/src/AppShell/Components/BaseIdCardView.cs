/*
 * Abstract layout that loads a family's eligibility records once three bindable inputs are
 * present, then passes them to a subclass to build and select from. Each input's change callback
 * calls CheckInitialization. It proceeds only when the Service, the EligibilityApiManager and a
 * non-empty Guid are all set and the view has not yet initialized. It fetches records with
 * GetFamilyAsync, hands them to InitView, picks an initial record, awaits InitSelection, and then
 * sets IsInitialized. Subclasses supply the member selector and these two steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Components
{
    public abstract class BaseIdCardView : StackLayout
    {
        /// <summary>
        /// Changing this value runs OnIdCardServiceChanged, which may start the one-time load.
        /// </summary>
        public static readonly BindableProperty IdCardServiceProperty =
            BindableProperty.Create(nameof(IdCardService), typeof(Service), typeof(BaseIdCardView), null, BindingMode.TwoWay, null,
                OnIdCardServiceChanged);

        public static readonly BindableProperty EligibilityApiProperty =
            BindableProperty.Create(nameof(EligibilityApi), typeof(EligibilityApiManager), typeof(BaseIdCardView), null, BindingMode.TwoWay, null,
                OnEligibilityApiChanged);


        /// <summary>
        /// Guid.Empty counts as unset: ReadyToInitialize rejects it, so no load starts until a real
        /// id is assigned.
        /// </summary>
        public static readonly BindableProperty EligibilityServiceIdProperty =
            BindableProperty.Create(nameof(EligibilityServiceId), typeof(Guid), typeof(BaseIdCardView), null, BindingMode.TwoWay, null,
                OnEligibilityServiceIdChanged);

        /// <summary>
        /// Becomes true only after InitSelection has completed, so it stays false while the load is
        /// still being awaited.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Read by GetInitialSelection; a null selector simply skips the "already chosen"
        /// preference.
        /// </summary>
        protected abstract MemberSelector MemberSelectorElement { get; }

        public Service IdCardService
        {
            get => (Service) GetValue(IdCardServiceProperty);
            set

            {
                // An equal value returns early, so nothing is stored and no change notifications
                // are raised.
                if (Equals(IdCardService, value))
                {
                    return;
                }

                SetValue(IdCardServiceProperty, value);
                OnPropertyChanged(nameof(ReadyToInitialize));
                OnPropertyChanged(nameof(IdCardService));
            }
        }

        public EligibilityApiManager EligibilityApi
        {
            get => (EligibilityApiManager) GetValue(EligibilityApiProperty);
            set

            {
                if (Equals(EligibilityApi, value))
                {
                    return;
                }

                SetValue(EligibilityApiProperty, value);
                OnPropertyChanged(nameof(ReadyToInitialize));
                OnPropertyChanged(nameof(EligibilityApi));
            }
        }

        public Guid EligibilityServiceId
        {
            get => (Guid) GetValue(EligibilityServiceIdProperty);
            set
            {
                if (EligibilityServiceId == value)
                {
                    return;
                }

                SetValue(EligibilityServiceIdProperty, value);
                OnPropertyChanged(nameof(ReadyToInitialize));

                OnPropertyChanged(nameof(EligibilityServiceId));
            }
        }

        private bool IsInitialized
        {
            get => _isInitialized;
            set
            {
                if (_isInitialized == value)
                {
                    return;
                }

                _isInitialized = value;
                OnPropertyChanged(nameof(IsInitialized));
            }
        }

        /// <summary>
        /// All three inputs are needed; for example, with service and API set but the id still
        /// Guid.Empty, this is false and CheckInitialization returns without loading.
        /// </summary>
        private bool ReadyToInitialize =>
            IdCardService != null && EligibilityApi != null && EligibilityServiceId != Guid.Empty;

        private static void OnIdCardServiceChanged(BindableObject source, object oldValue, object newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            // A null new value fails the type test, so clearing the service never starts a load.
            if (!(source is BaseIdCardView sender) || !(newValue is Service))
            {
                return;
            }

            sender.CheckInitialization();
        }

        private static void OnEligibilityServiceIdChanged(BindableObject source, object oldValue, object newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            if (!(source is BaseIdCardView sender) || !(newValue is Guid))
            {
                return;
            }

            sender.CheckInitialization();
        }

        private static void OnEligibilityApiChanged(BindableObject source, object oldValue, object newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            if (!(source is BaseIdCardView sender) || !(newValue is EligibilityApiManager))
            {
                return;
            }

            sender.CheckInitialization();
        }

        protected abstract void InitView(IList<EligibilityRecord> records);
        protected abstract Task InitSelection(EligibilityRecord initialSelection);

        /// <summary>
        /// Returns early if loading has finished or the inputs are incomplete; otherwise it loads
        /// records, builds the view, selects a member and marks the view initialized.
        /// </summary>
        private async void CheckInitialization()
        {
            if (IsInitialized ||
                !ReadyToInitialize)
            {
                return;
            }

            // The family is looked up by the bound service id, and nothing is built until this
            // call completes.
            var records = await EligibilityApi.GetFamilyAsync(EligibilityServiceId);

            // InitView runs before the initial selection is chosen, so GetInitialSelection reads
            // the selector's current selection only after InitView has run.
            InitView(records);

            var initialSelection = GetInitialSelection(records);

            // The selection may be null, for example when the selector has no current selection
            // and no records came back.
            await InitSelection(initialSelection);

            // Set last: once true, later changes to any of the three inputs make
            // CheckInitialization return without reloading.
            IsInitialized = true;
        }

        private EligibilityRecord GetInitialSelection(IList<EligibilityRecord> records)
        {
            // Preference order is the member already chosen in the selector, then the signed-in
            // user's record, then the first record. With no current selection and an empty list,
            // the initial selection is null.
            return MemberSelectorElement?.CurrentSelection
                       ?? records.FirstOrDefault(record => record.IsCurrentUser)
                       ?? records.FirstOrDefault();
        }
    }
}
