/*
 * Shows a member ID card that the app draws itself instead of loading as an image. The card image
 * URLs, card name and pharmacy fields are plain settable properties. Subscriber, PlanName and
 * GroupNum are read from the first family record. When Family changes, that record is re-picked
 * and change notifications are raised for the three values read from it.
 */
using RalneNix.Models;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class ClientRenderedCardViewModel : BaseMemberDrivenViewModel, IIdCardViewModel
    {
        public bool IsClientRenderedCard => true;

        private string idCardName; 

        public string IdCardName
        {
            get => idCardName;  
            set => SetProperty(ref idCardName, value);
        }

        private string topImageUrl;

        public string TopImageUrl
        {
            get => topImageUrl;
            set => SetProperty(ref topImageUrl, value);
        }

        private string backImageUrl;

        public string BackImageUrl
        {
            get => backImageUrl;
            set => SetProperty(ref backImageUrl, value);
        }

        private string rxBin;

        public string RxBin
        {
            get => rxBin;
            set => SetProperty(ref rxBin, value);
        }

        private string rxPcn;

        public string RxPcn
        {
            get => rxPcn;
            set => SetProperty(ref rxPcn, value);
        }

        private string rxGrp;

        public string RxGrp
        {
            get => rxGrp;
            set => SetProperty(ref rxGrp, value);
        }

        public string Subscriber => FirstRecord?.MobileDisplayName;

        public string PlanName => FirstRecord?.BnftPlan;

        public string GroupNum => FirstRecord?.GroupNum;

        private EligibilityRecord firstRecord;

        private EligibilityRecord FirstRecord
        {
            get => firstRecord;
            set => SetProperty(ref firstRecord, value, onChanged: OnFirstRecordChanged);
        }

        /// <summary>
        /// Ignores the base requirements and checks only the family list; a null or empty Family
        /// gives false.
        /// </summary>
        protected override bool HasRequiredMemberData()
        {
            return Family?.Count > 0;
        }

        /// <summary>
        /// HasMemberData is set first because the next line reads it; an empty family leaves
        /// FirstRecord null, so all three derived properties become null.
        /// </summary>
        protected override void OnFamilyChanged()
        {
            HasMemberData = HasRequiredMemberData();
            FirstRecord = HasMemberData? Family?[0] : null;
        }

        /// <summary>
        /// Called by the FirstRecord setter so bindings reread the values taken from the new
        /// record.
        /// </summary>
        protected void OnFirstRecordChanged()
        {
            OnPropertyChanged(nameof(Subscriber));
            OnPropertyChanged(nameof(PlanName));
            OnPropertyChanged(nameof(GroupNum));
        }
    }
}
