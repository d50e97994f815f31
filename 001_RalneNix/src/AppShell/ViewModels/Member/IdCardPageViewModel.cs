/*
 * Keeps a list of ID card view models and a selected card, raising change notifications when
 * either is replaced. On refresh it logs an analytics event, runs the base refresh, refreshes
 * every card with its loading overlay, then sets HasMemberData from the base check and the
 * selected card.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneNix.Models;
using Microsoft.AppCenter.Analytics;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class IdCardPageViewModel : BaseMemberDrivenViewModel
    {
        private IIdCardViewModel _selectedCardViewModel;
        private IList<IIdCardViewModel> _idCardViewModels;
        
        public IIdCardViewModel SelectedCardViewModel
        {
            get => _selectedCardViewModel;
            set
            {
                if (Equals(_selectedCardViewModel, value)) return;
                _selectedCardViewModel = value;
                OnPropertyChanged(nameof(SelectedCardViewModel));
            }
        }
        
        public IList<IIdCardViewModel> IdCardViewModels
        {
            get => _idCardViewModels;
            set
            {
                if (Equals(_idCardViewModels, value)) return;
                _idCardViewModels = value;
                // HasMultipleIdCards is derived from this list, so replacing the list must also
                // notify it.
                OnPropertyChanged(nameof(HasMultipleIdCards));
                
                OnPropertyChanged(nameof(IdCardViewModels));
            }
        }
        
        /// <summary>
        /// True only for two or more cards; for example, one card gives false.
        /// </summary>
        public bool HasMultipleIdCards => IdCardViewModels.Count > 1;

        protected sealed override bool HasRequiredMemberData() => base.HasRequiredMemberData() && (SelectedCardViewModel?.HasMemberData == true);

        protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
        {
            Analytics.TrackEvent("IdCard.List.Viewed",record.AnalyticsProperties);
            await base.RefreshViewDataFromModel(record);
            if (IdCardViewModels.Count > 0)
            {
                foreach (var vm in IdCardViewModels)
                {
                    // Each card's refresh is awaited before the next starts, so cards refresh one
                    // at a time.
                    await vm.RefreshWithLoadingOverlay(record, true);
                }
            }
            // Runs after all cards finish refreshing, so it reads the selected card's updated
            // data.
            HasMemberData = HasRequiredMemberData();
        }
    }
}
