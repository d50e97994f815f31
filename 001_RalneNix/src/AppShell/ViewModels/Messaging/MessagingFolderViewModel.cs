/*
 * Holds one message folder's rows for an Inbox or Sent page. LoadData fetches the folder through
 * the V3 or V2 API, as ServiceHelper.MessageServiceVersion says, and maps each record to a
 * MessageItemRowViewModel. It then replaces Messages, ends any selection and works out whether a
 * new message can be sent. The constructor's commands drive the rest: sorting reloads through
 * LoadData, and a row tap serializes the row into the detail route. The mark commands switch to
 * multi-select on their first press; a later press marks the picked rows, reloads and refreshes
 * the Messaging tab's unread count. sortItem keeps the last sort across reloads and popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Messaging;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using RalneNix.Pages;
using RalneNix.Properties;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Messaging
{
    /// <summary>
    /// One message folder (Inbox or Sent) of the messaging service, V3 or V2 as ServiceHelper
    /// says: the rows, the sort popup, a new message and opening a thread. The Inbox also has a
    /// selection mode whose rows are marked read or unread together.
    /// </summary>
    public class MessagingFolderViewModel : BaseViewModel
    {
        private readonly IShellNavigationService navigationService;
        private readonly MessagingApiManager messagingApiManager;
        private readonly ExpressRequestApiManager expressRequestApiManager;
        private readonly Guid? mobileExrProcess;
        private readonly MessageBox messageBox;
        /// <summary>
        /// The page itself when built by MessagingInboxPage; it is used only for the mark error
        /// alert and is null-checked there.
        /// </summary>
        private readonly IPageDialogService alertHelper;

        /// <summary>
        /// The current sort label; each LoadData replaces it, and both the popup and the reload
        /// after a mark use it.
        /// </summary>
        private string sortItem = "Newest first";

        private RangedObservableCollection<MessageItemRowViewModel> _messages = new RangedObservableCollection<MessageItemRowViewModel>();

        public RangedObservableCollection<MessageItemRowViewModel> Messages
        {
            get => _messages;
            set => SetProperty(ref _messages, value);
        }

        /// <summary>
        /// Holds plain objects, which is why Mark keeps only the MessageItemRowViewModel items.
        /// </summary>
        private IList<object> _selectedMessages = new List<object>();

        public IList<object> SelectedMessages
        {
            get => _selectedMessages;
            set => SetProperty(ref _selectedMessages, value);
        }

        private SelectionMode _selectionMode = SelectionMode.None;

        /// <summary>
        /// Multiple while rows are being picked for a mark; the rows show their check box then.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get => _selectionMode;
            set => SetProperty(ref _selectionMode, value, onChanged: () => OnPropertyChanged(nameof(IsSelecting)));
        }

        public bool IsSelecting => SelectionMode == SelectionMode.Multiple;

        private bool _canSendNewMessage;

        /// <summary>
        /// True when the site has a mobile EXR process, or at least one EXR process to pick from.
        /// </summary>
        public bool CanSendNewMessage
        {
            get => _canSendNewMessage;
            set => SetProperty(ref _canSendNewMessage, value);
        }

        public ICommand OpenMessagesSortCommand { get; }

        public ICommand NewMessageCommand { get; }

        public ICommand OnPress { get; }

        public ICommand MarkReadCommand { get; }

        public ICommand MarkUnreadCommand { get; }

        public ICommand CancelSelectionCommand { get; }

        public MessagingFolderViewModel(MessagingApiManager messagingApiManager, Guid? mobileExrProcess, MessageBox messageBox, IPageDialogService alertHelper, ExpressRequestApiManager expressRequestApiManager)
        {
            navigationService = DependencyService.Get<IShellNavigationService>();

            this.messagingApiManager = messagingApiManager;
            this.mobileExrProcess = mobileExrProcess;
            this.messageBox = messageBox;
            this.alertHelper = alertHelper;
            this.expressRequestApiManager = expressRequestApiManager;

            // Command takes a plain delegate, so each async method runs without being awaited;
            // Execute returns before the work finishes.
            OpenMessagesSortCommand = new Command(async () => await OpenMessagesSort());
            NewMessageCommand = new Command(async () => await NewMessage());
            OnPress = new Command<MessageItemRowViewModel>(async row => await OpenMessage(row));
            MarkReadCommand = new Command(async () => await Mark(true));
            MarkUnreadCommand = new Command(async () => await Mark(false));
            // Cancel only leaves selection mode; nothing is marked.
            CancelSelectionCommand = new Command(EndSelection);
        }

        /// <summary>
        /// Loads the folder in the order of a sort label of MessagesSortPopupViewModel.
        /// </summary>
        public async Task LoadData(string sort)
        {
            sortItem = sort;
            // A message service id is required here; Value on an empty Guid? throws
            // InvalidOperationException.
            var serviceId = ServiceHelper.MessageServiceId.Value;
            var rows = new List<MessageItemRowViewModel>();

            // A version other than 3 or 2 leaves the rows empty, so the folder shows as empty.
            if (ServiceHelper.MessageServiceVersion == 3)
            {
                var response = messageBox == MessageBox.Inbox
                    ? await messagingApiManager.GetInboxV3(serviceId, sort)
                    : await messagingApiManager.GetSentV3(serviceId, sort);

                // V3 records carry an IsRead flag but no TransactionID or NotificationID; a null
                // response or null record list adds no rows.
                rows.AddRange(response?.Records?.Select(message => new MessageItemRowViewModel
                {
                    Subject = message.Subject,
                    DateSent = message.DateSent,
                    Status = message.Status,
                    MessageId = message.MessageID,
                    TrackingId = message.TrackingID,
                    ThreadStatus = message.ThreadStatus,
                    DateRead = message.DateRead,
                    IsUnRead = !message.IsRead
                }) ?? Enumerable.Empty<MessageItemRowViewModel>());
            }
            else if (ServiceHelper.MessageServiceVersion == 2)
            {
                var response = messageBox == MessageBox.Inbox
                    ? await messagingApiManager.GetInbox(serviceId, sort)
                    : await messagingApiManager.GetSent(serviceId, sort);

                // V2 threads have no read flag: a thread without a DateRead counts as unread, and
                // the row shows its text status.
                rows.AddRange(response?.Records?.Select(thread => new MessageItemRowViewModel
                {
                    Subject = thread.Subject,
                    DateSent = thread.DateSent,
                    Status = thread.TextStatus,
                    MessageId = thread.MessageID,
                    TransactionId = thread.TransactionID,
                    TrackingId = thread.TrackingID,
                    ThreadStatus = thread.ThreadStatus,
                    NotificationId = thread.NotificationID,
                    DateRead = thread.DateRead,
                    IsUnRead = thread.DateRead == null
                }) ?? Enumerable.Empty<MessageItemRowViewModel>());
            }

            // Any picking ends before the list is replaced, because the picked items belong to the
            // old rows.
            EndSelection();
            // A new collection raises PropertyChanged for Messages before the rows are added to
            // it.
            Messages = new RangedObservableCollection<MessageItemRowViewModel>();
            Messages.AddRange(rows);

            // The EXR list is asked for only when there is no mobile process to start.
            CanSendNewMessage = mobileExrProcess.HasValue
                || (await expressRequestApiManager.GetExpressRequestListing(serviceId))?.Count > 0;
        }

        private async Task OpenMessagesSort()
        {
            var popupViewModel = new MessagesSortPopupViewModel { SelectedSortItem = sortItem };
            // A Sent folder drops the options that RemoveSentSortOptions takes out before the
            // popup opens.
            if (messageBox == MessageBox.Sent)
            {
                popupViewModel.RemoveSentSortOptions();
            }

            // Apply reloads this folder under the loader, and LoadData stores the chosen label as
            // sortItem.
            popupViewModel.OnApply += async (sender, e) =>
                await ErrorHandlingPage.ShowLoaderAsync(() => LoadData(e.SelectedSortItem));

            await PopupNavigation.Instance.PushAsync(new MessagesSortPopup(popupViewModel));
        }

        private async Task NewMessage()
        {
            // With a mobile EXR process the send page opens directly; otherwise the express
            // request listing opens so the user can pick a form.
            if (mobileExrProcess.HasValue)
            {
                await navigationService.GoToPageAsync(Routes.MessageSendFullPath);
            }
            else
            {
                await navigationService.GoToPageAsync(Routes.ExpressRequestFullPath);
            }
        }

        private async Task OpenMessage(MessageItemRowViewModel row)
        {
            // While picking rows a tap selects the row instead (the list does that).
            if (row == null || IsSelecting)
            {
                return;
            }

            var detail = new MessageDetailViewModel
            {
                TrackingID = row.TrackingId,
                MessageID = row.MessageId,
                TransactionID = row.TransactionId,
                Subject = row.Subject,
                Status = row.Status,
                ThreadStatus = row.ThreadStatus,
                NotificationID = row.NotificationId,
                DateSent = row.DateSent,
                DateRead = row.DateRead
            };

            // The detail page gets the row's ids, status and dates as JSON, escaped so the JSON
            // can sit in the route URI.
            await navigationService.GoToPageAsync(Routes.MessageDetailWithParams, Uri.EscapeDataString(JsonConvert.SerializeObject(detail)));
        }

        /// <summary>
        /// The first press of either mark starts picking rows; a mark pressed while rows are
        /// picked marks them read or unread and reloads the folder.
        /// </summary>
        private async Task Mark(bool read)
        {
            // The first press of either mark only opens multi-select with an empty pick; nothing
            // is sent yet.
            if (!IsSelecting)
            {
                SelectedMessages = new List<object>();
                SelectionMode = SelectionMode.Multiple;
                return;
            }

            var messageIds = SelectedMessages.OfType<MessageItemRowViewModel>().Select(row => row.MessageId).ToList();
            // An empty pick does nothing and keeps selection mode on.
            if (messageIds.Count == 0)
            {
                return;
            }

            var serviceId = ServiceHelper.MessageServiceId.Value;
            // V3 and V2 use different bulk-mark calls; both take the same service id, read flag
            // and message ids.
            var marked = ServiceHelper.MessageServiceVersion == 3
                ? await messagingApiManager.MultipleMarkMessageRead(serviceId, read, messageIds)
                : await messagingApiManager.MultipleMarkRead(serviceId, read, messageIds);

            if (marked)
            {
                // The reload also ends selection through LoadData; the tab title's count is
                // refreshed only after the reload finishes.
                await ErrorHandlingPage.ShowLoaderAsync(() => LoadData(sortItem));
                await DependencyService.Get<ITabManager>().UpdateMessagingTabInboxCount();
                return;
            }

            // The rows stay picked, so the mark can be tried again.
            var serverError = messagingApiManager.PopApiException()?.ErrorMessageBody;
            // An alert appears only when the popped API error has a message body and a dialog
            // service exists; otherwise the failed mark shows nothing.
            if (!string.IsNullOrEmpty(serverError) && alertHelper != null)
            {
                await alertHelper.Alert(HxResources.MessageErrorDialogTitle, serverError, HxResources.OkText);
            }
        }

        /// <summary>
        /// Leaves multi-select and gives SelectedMessages a new empty list, so the bound selection
        /// clears too.
        /// </summary>
        private void EndSelection()
        {
            SelectionMode = SelectionMode.None;
            SelectedMessages = new List<object>();
        }
    }
}
