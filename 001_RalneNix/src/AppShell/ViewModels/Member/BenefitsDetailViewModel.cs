/*
 * Builds the personal-info and plan-info field lists for a member's benefits screen and tracks
 * which tab is selected. On each change of the current record, it reads a JSON field layout from
 * the service settings, or uses a built-in four-plus-four default when none is set. It then reads
 * each named property from the record by reflection and drops fields whose value is blank.
 * TabSelectCommand writes the chosen tab into CurrentTabState, which raises a property change for
 * the view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Xamarin.Forms;
using RalneNix.Models;
using RalneNix.Models.Eligibility;
using RalneNix.Core;
using Microsoft.AppCenter.Analytics;
using RalneNix.Properties;


namespace RalneNix.AppShell.ViewModels.Member
{
    public class BenefitsDetailViewModel : BaseMemberDrivenViewModel
    {
        public string MemberIdentifier { get => GetCurrentRecordIdentifier(BenefitsService.Service); }

        public bool ShowPCPInfo
        {
            // The setting is negated, so a true HIDE flag hides the info; the lifted `!` gives
            // null when any link or the setting is missing, and `?? true` then shows it.
            get => !BenefitsService?.Service?.Settings?.GetBoolOrNull("HIDE_ELIGIBILITY_PCPINFO") ?? true;
        }

        private List<Fields> _personalInfoFields;

        public List<Fields> PersonalInfoFields
        {
            get => _personalInfoFields;
            private set
            {
                if (Equals(_personalInfoFields, value)) return;

                _personalInfoFields = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Field names used only to build the default layout, read by index 0 to 3, which also sets
        /// their display order.
        /// </summary>
        private readonly string[] personalInfoOrder = { "MobileDisplayName", "Relation", "DOB", "GNDR" };
        private List<Fields> _planInfoFields;

        public List<Fields> PlanInfoFields
        {
            get => _planInfoFields;
            private set
            {
                if (Equals(_planInfoFields, value)) return;

                _planInfoFields = value;
                OnPropertyChanged();
            }
        }
        private readonly string[] planInfoOrder = { "GroupName", "OrigEffDte", "GroupNum", "BnftPlan" };
        private TabStateType _tabState;

        public TabStateType CurrentTabState
        {
            get => _tabState;
            set
            {
                if (_tabState == value) return;

                _tabState = value;
                OnPropertyChanged();
            }
        }

        private ICommand _tabSelectCommand;

        public ICommand TabSelectCommand
        {
            get => _tabSelectCommand;
            private set
            {
                if (Equals(_tabSelectCommand, value)) return;

                _tabSelectCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Source of both the member identifier and the settings that drive field layout and PCP
        /// visibility.
        /// </summary>
        private MobileService BenefitsService { get; }

        public BenefitsDetailViewModel(MobileService benefitsService)
        {
            BenefitsService = benefitsService;

            // The command parameter arrives typed as TabStateType; the setter ignores a tab that
            // is already current.
            TabSelectCommand = new Command<TabStateType>(type =>
            {
                CurrentTabState = type;
            });
        }

        protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
        {

            // The view event is recorded before the base refresh runs.
            Analytics.TrackEvent("Benefits.Main.Viewed", record.AnalyticsProperties);

            await base.RefreshViewDataFromModel(record);
        }

        protected override void OnCurrentRecordChanged()
        {
            base.OnCurrentRecordChanged();

            // MemberIdentifier is computed with no backing field, so its change has to be
            // announced by hand here.
            OnPropertyChanged(nameof(MemberIdentifier));

            var valuesText = BenefitsService?.Service?.Settings.GetStringOrNull("ELIGIBILITY_FIELDS") ?? string.Empty;

            // Json.NET returns null for an empty string, so an unset setting falls through to the
            // default layout below.
            var fieldCustomizations = JsonConvert.DeserializeObject<CustomFields>(valuesText);

            if (fieldCustomizations == null)
            {
                fieldCustomizations = new CustomFields
                {
                    PersonalInfo = new List<Fields>
                    {
                        new Fields {FieldName = personalInfoOrder[0], Title = HxResources.MdsMemberNameLabel},
                        new Fields {FieldName = personalInfoOrder[1], Title = HxResources.MdsRelationshipLabel},
                        new Fields {FieldName = personalInfoOrder[2], Title = HxResources.MdsDobLabel},
                        new Fields {FieldName = personalInfoOrder[3], Title = HxResources.MdsGenderLabel}

                    },
                    PlanInfo = new List<Fields>
                    {
                        new Fields {FieldName = planInfoOrder[0], Title = HxResources.MdsGroupNameLabel},
                        new Fields {FieldName = planInfoOrder[1], Title = HxResources.MdsEffectiveDateLabel},
                        new Fields {FieldName = planInfoOrder[2], Title = HxResources.MdsGroupNumLabel},
                        new Fields {FieldName = planInfoOrder[3], Title = HxResources.MdsPlanNameLabel},
                    }
                };
            }

            // The filter also writes each field's Value as a side effect. A FieldName with no
            // matching property on the record's runtime type yields null and the field is dropped.
            PersonalInfoFields = fieldCustomizations?.PersonalInfo.Where(field =>
            {
                var fieldValue = CurrentRecord.GetType().GetProperty(field.FieldName)?.GetValue(CurrentRecord);
                // DateTime values are shown as month/day/four-digit year without leading zeros;
                // anything else uses its ToString.
                field.Value = fieldValue is System.DateTime date ? string.Format("{0:M/d/yyyy}", date) : fieldValue?.ToString();

                return !string.IsNullOrWhiteSpace(field.Value);
            }).ToList();

            //if no fields have been customized insert memberID into custom location
            if (valuesText == string.Empty && PersonalInfoFields.Count >= 3)
            {
                // Runs only for the default layout with at least three fields kept, so the member
                // ID becomes the third entry, after name and relation when both survive.
                PersonalInfoFields.Insert(2, new Fields { Value = this.MemberIdentifier, Title = HxResources.MdsMemberIdLabel });
                // The list is not observable, so a copy is assigned for the view to see the change.
                PersonalInfoFields = PersonalInfoFields.ToList();
            }

            // Plan fields follow the same lookup, formatting and blank filtering, but receive no
            // inserted member ID.
            PlanInfoFields = fieldCustomizations?.PlanInfo.Where(field =>
            {
                var fieldValue = CurrentRecord.GetType().GetProperty(field.FieldName)?.GetValue(CurrentRecord);
                field.Value = fieldValue is System.DateTime date  ? string.Format("{0:M/d/yyyy}", date) : fieldValue?.ToString();

                return !string.IsNullOrWhiteSpace(field.Value);
            }).ToList();
        }
    }
}
