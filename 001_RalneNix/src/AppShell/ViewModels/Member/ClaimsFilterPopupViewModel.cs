/*
 * Backs a popup that picks a claims date range and reports the choice through the OnApply event.
 * StartDate and EndDate hold the picked dates. Apply closes the popup and then raises OnApply with
 * both dates. Reset closes it and raises OnApply with only the Reset flag set. A handler must be
 * attached before either command runs, because the event is invoked without a null check.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Services;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class ClaimsFilterPopupViewModel : BaseViewModel
    {
        private DateTime startDate;
        private DateTime endDate;
        private ICommand applyFilterCommand;
        private ICommand resetFilterCommand;

        public DateTime StartDate
        {
            get => startDate;
            set
            {
                // DateTime.Equals compares the underlying ticks, so assigning the same instant
                // raises no notification.
                if (DateTime.Equals(startDate, value)) return;
                startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }

        public DateTime EndDate
        {
            get => endDate;
            set
            {
                if (DateTime.Equals(endDate, value)) return;
                endDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }

        public ICommand ApplyFilterCommand
        {
            get => applyFilterCommand;
            set
            {
                if (Equals(applyFilterCommand, value)) return;
                applyFilterCommand = value;
                OnPropertyChanged(nameof(ApplyFilterCommand));
            }
        }

        public ICommand ResetFilterCommand
        {
            get => resetFilterCommand;
            set
            {
                if (Equals(resetFilterCommand, value)) return;
                resetFilterCommand = value;
                OnPropertyChanged(nameof(ResetFilterCommand));
            }
        }
        
        /// <summary>
        /// Both the apply path and the reset path report through this one event; listeners tell
        /// them apart by the Reset flag.
        /// </summary>
        public event EventHandler<ClaimsFilterEventArgs> OnApply;

        public ClaimsFilterPopupViewModel()
        {
            ApplyFilterCommand = new Command(async () => await ApplyFilter());
            ResetFilterCommand = new Command(async () => await ResetFilter());
        }

        private async Task ApplyFilter()
        {
            // The popup is dismissed, with animation, before the event fires, so the handler runs
            // after the popup is gone.
            await PopupNavigation.Instance.PopAsync(true);

            OnApply.Invoke(this, new ClaimsFilterEventArgs
            {
                StartDate = StartDate,
                EndDate = EndDate
            });
        }

        private async Task ResetFilter()
        {
            await PopupNavigation.Instance.PopAsync(true);
            
            // Only Reset is assigned, so StartDate and EndDate are left at whatever
            // ClaimsFilterEventArgs defaults them to.
            OnApply.Invoke(this, new ClaimsFilterEventArgs
            {
                Reset = true
            });
        }
    }
}
