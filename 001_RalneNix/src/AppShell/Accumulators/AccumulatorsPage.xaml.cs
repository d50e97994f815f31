using System;
using System.Linq;
using RalneNix.AppShell.Components;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Core;
using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Accumulators
{
    /// <summary>
    /// The balances tab: a member's (or the family's) accumulators and limits by plan year and
    /// coverage. The route's "member" query (a claim's patient id) picks the member shown.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpMember), Routes.SelectedMemberParam)]
    public partial class AccumulatorsPage : BaseMemberShellPage
    {
        private string _qpMember;

        public string qpMember
        {
            get => _qpMember;
            set
            {
                _qpMember = value;

                // Shell applies the query to a tab page it creates only after the page has appeared
                // and loaded its first member, so a member asked for then is loaded now.
                if (!string.IsNullOrEmpty(value) && MemberSelector?.CurrentSelection != null)
                {
                    _ = LoadDataAsync();
                }
            }
        }

        protected override MemberSelector MemberSelectorComponent => MemberSelector;

        /// <summary>
        /// The family member whose MemberID, AltMemberID or SSN is the query's id; the query is
        /// used once.
        /// </summary>
        protected override EligibilityRecord RequestedMember
        {
            get
            {
                var memberId = string.IsNullOrEmpty(qpMember) ? null : Uri.UnescapeDataString(qpMember);
                qpMember = null;

                return memberId == null ? null : HxContext.Current.UserEligibilityRecords.FirstOrDefault(record =>
                    record.MemberID == memberId || record.AltMemberID == memberId || record.SSN == memberId);
            }
        }

        public AccumulatorsPage()
        {
            BindingContext = new AccumulatorsViewModel();
            InitializeComponent();
        }
    }
}
