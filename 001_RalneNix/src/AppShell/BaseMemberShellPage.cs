using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell.Components;
using RalneNix.AppShell.ViewModels.Member;
using RalneNix.Core;
using RalneNix.Models;

namespace RalneNix.AppShell
{
    /// <summary>
    /// Base of the member screens, whose view model is an IMemberDrivenViewModel. The first load
    /// hands the view model the member the selector shows, the signed-in user's record at first
    /// (also when the page has no selector); after that the page's MemberSelector, or another
    /// screen's through "MemberSelectedEvent", loads it again for the chosen member.
    /// </summary>
    public abstract class BaseMemberShellPage : BaseShellPage
    {
        private bool _memberLoaded;

        /// <summary>
        /// The page's member selector; null when the page has none.
        /// </summary>
        protected abstract MemberSelector MemberSelectorComponent { get; }

        /// <summary>
        /// A member the route asks for, or null. Pages with a member query override it.
        /// </summary>
        protected virtual EligibilityRecord RequestedMember => null;

        protected override async Task LoadDataAsync()
        {
            if (!(BindingContext is IMemberDrivenViewModel viewModel))
            {
                return;
            }

            var records = HxContext.Current.UserEligibilityRecords;
            var record = RequestedMember;

            if (record == null && _memberLoaded)
            {
                return;
            }

            record = record
                ?? MemberSelectorComponent?.CurrentSelection
                ?? records.FirstOrDefault(x => x.IsCurrentUser)
                ?? records.FirstOrDefault();

            if (record == null)
            {
                viewModel.ShowNoDataMessage();
            }
            else
            {
                if (MemberSelectorComponent != null)
                {
                    MemberSelectorComponent.CurrentSelection = record;
                }

                // The page's loader is already up, so the view model's own stays off.
                await viewModel.RefreshWithLoadingOverlay(record, true);
            }

            _memberLoaded = true;
        }
    }
}
