/*
 * Backs a popup for choosing how messages are sorted. It offers display labels from a fixed table,
 * with "Newest first" selected by default. RemoveSentSortOptions trims the offered labels by
 * message service version. ApplySort closes the popup and then raises OnApply with the chosen
 * display label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Messaging
{
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public class MessagesSortPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the Values of this table are read here; the keys take no part in what is offered or
        /// reported.
        /// </summary>
        private static IDictionary<string, string> SortList { get; } = new Dictionary<string, string>
        {
            {"NewestFirst", "Newest first"},
            {"OldestFirst", "Oldest first"},
            {"DateRead", "Read"},
            {"Status", "Status"}
        };

        /// <summary>
        /// ToList gives each instance its own copy, so the removals in RemoveSentSortOptions leave
        /// the shared table and other popups unchanged.
        /// </summary>
        private IList<string> _sortItems = SortList.Values.ToList();

        public IList<string> SortItems
        {
            get => _sortItems;
            set
            {
                if (Equals(_sortItems, value)) return;

                _sortItems = value;
                OnPropertyChanged(nameof(SortItems));
            }
        }

        /// <summary>
        /// The default is a display label, not a key, because SortItems and OnApply both work with
        /// labels.
        /// </summary>
        private string _selectedSortItem = "Newest first";

        public string SelectedSortItem
        {
            get => _selectedSortItem;
            set
            {
                if (string.Equals(_selectedSortItem, value, StringComparison.Ordinal)) return;

                _selectedSortItem = value;
                OnPropertyChanged(nameof(SelectedSortItem));
            }
        }

        private MessagingApiManager _messagingApiManager;
        public MessagingApiManager messagingApiManager
        {
            get => _messagingApiManager;
            set
            {
                if (Equals(_messagingApiManager, value)) return;

                _messagingApiManager = value;
                OnPropertyChanged(nameof(messagingApiManager));
            }
        }

        private ICommand _applySortCommand;
        public ICommand ApplySortCommand
        {
            get => _applySortCommand;
            set
            {
                if (Equals(_applySortCommand, value)) return;

                _applySortCommand = value;
                OnPropertyChanged(nameof(ApplySortCommand));
            }
        }

        public event EventHandler<MessagesSortEventArgs> OnApply;

        /// <summary>
        /// Version 2 drops "Read"; version 3 drops "Read" and "Status", leaving "Newest first" and
        /// "Oldest first". Other versions keep all four. The list is changed in place without going
        /// through the setter, so no SortItems notice is raised, and removing a label that is
        /// already gone does nothing.
        /// </summary>
        public void RemoveSentSortOptions()
        {
            var serviceVersion = ServiceHelper.MessageServiceVersion;

            if (serviceVersion == 2)
            {
                SortItems.Remove("Read");
            }
            if (serviceVersion == 3)
            {
                SortItems.Remove("Read");
                SortItems.Remove("Status");
            }
        }

        public MessagesSortPopupViewModel()
        {
            ApplySortCommand = new Command(async () => await ApplySort());
        }

        private async Task ApplySort()
        {
            // The popup is popped before the event fires, so handlers run once it is closed. They
            // receive the label, such as "Oldest first", not a key like "OldestFirst".
            await PopupNavigation.Instance.PopAsync();
            OnApply?.Invoke(this, new MessagesSortEventArgs { SelectedSortItem = SelectedSortItem });
        }

        public class MessagesSortEventArgs
        {
            public string SelectedSortItem { get; set; }
        }

    }
}
