/*
 * Shows one secure-messaging thread. The page receives a URL-escaped JSON view model through a
 * Shell query property, and LoadDataAsync deserializes it and then loads the thread from the V3
 * thread endpoint or the V2 transaction-summary endpoint, depending on
 * ServiceHelper.MessageServiceVersion. Both loaders fetch each transaction through
 * BuildTransactionSummary and collect newest-first summaries in SummaryModels. They then hand off
 * to ProcessTransactionSummaries, which settles the reply flags and binds the view model. For
 * replies, V3 shows an inline text box that is sent through CreateMessage, while V2 navigates to
 * an express-reply page using the process step fetched during loading.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.AppShell.Services;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Models.Messaging;
using System.Linq;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Helpers;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using RalneNix.Properties;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpMessageDetail), Routes.MessageDetailParam)]
    public partial class MessagingDetailPage
    {
        private string _qpMessageDetail;
        /// <summary>
        /// Set by Shell from the route parameter; the ordinal comparison skips the change
        /// notification when the same string arrives again.
        /// </summary>
        public string qpMessageDetail
        {
            get => _qpMessageDetail;
            set
            {
                if (string.Equals(_qpMessageDetail, value, StringComparison.Ordinal)) return;
                _qpMessageDetail = value;
                OnPropertyChanged();
            }
        }

        protected override bool RequiresNavbarIcons => false;

        /// <summary>
        /// Shared by both loaders and assigned as-is to ViewModel.TransactionSummaries, so each
        /// load clears it first to avoid duplicating entries on a reload.
        /// </summary>
        private List<ThreadTransactionSummaryViewModel> SummaryModels = new List<ThreadTransactionSummaryViewModel>();

        private MessageDetailViewModel _viewModel;
        private MessageDetailViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if (object.Equals(_viewModel, value)) return;
                _viewModel = value;
                this.OnPropertyChanged();
            }
        }

        private ITabManager _tabManager;

        /// <summary>
        /// Assigned only while null, so it keeps the first transaction built, which is the newest
        /// because both loaders run newest first; a later LoadDataAsync does not replace it.
        /// </summary>
        private MessageTransaction LastTransaction = null;

        Form _form;
        public Form Form
        {
            get => _form;
            set
            {
                if (object.Equals(_form, value)) return;
                _form = value;
                this.OnPropertyChanged();
            }
        }

        ProcessStep _processStep;
        /// <summary>
        /// V2 next step for the thread; null means there is no reply form, and OnReplyButtonClicked
        /// reads its ObjectID.
        /// </summary>
        public ProcessStep processStep
        {
            get => _processStep;
            set
            {
                if (object.Equals(_processStep, value)) return;
                _processStep = value;
                this.OnPropertyChanged();
            }
        }

        bool _replyFormExists;
        public bool replyFormExists
        {
            get => _replyFormExists;
            set
            {
                if (_replyFormExists == value) return;
                _replyFormExists = value;
                this.OnPropertyChanged();
            }
        }

        private readonly IShellNavigationService navigationService;

        public MessagingDetailPage() : base()
        {
            InitializeComponent();
            navigationService = DependencyService.Get<IShellNavigationService>();
            _tabManager = DependencyService.Get<ITabManager>();
        }

        protected override async System.Threading.Tasks.Task LoadDataAsync()
        {
            // Without a service id, every call below would fail on its Value, so nothing loads.
            if (ServiceHelper.MessageServiceId == null) return;
            // Nothing loads until Shell has set the query property.
            if (string.IsNullOrEmpty(qpMessageDetail)) return;

            // The parameter is URL-escaped JSON; the view model is rebuilt on every call, so a
            // reload starts again from the query values.
            ViewModel = JsonConvert.DeserializeObject<MessageDetailViewModel>(Uri.UnescapeDataString(qpMessageDetail));

            Analytics.TrackEvent("Messaging.Detail.Viewed", new Dictionary<string, string> {
                { "TrackingID", ViewModel.TrackingID.ToString() }
            });

            // V3 or V2
            if (ServiceHelper.MessageServiceVersion == 3)
            {
                // Versions other than 2 or 3 load no thread but still refresh the tab count below.
                await LoadV3Thread();
            }
            else if (ServiceHelper.MessageServiceVersion == 2)
            {
                await LoadV2Thread();
            }

            await _tabManager.UpdateMessagingTabInboxCount();
        }

        public async System.Threading.Tasks.Task LoadV3Thread()
        {
            var thread = await ApiManager.Messaging.GetSecureMessagingThread(ServiceHelper.MessageServiceId.Value, ViewModel.TrackingID);            
            // Status is only copied here on the V3 path; V2 keeps whatever status came in the
            // query.
            ViewModel.ThreadStatus = thread.Status;

            SummaryModels.Clear();

            // Reverse order as we want latest at the top.
            thread.ThreadItems.Reverse();

            foreach(MessageThreadItem item in thread.ThreadItems)
            {
                if(item.ThreadItemType == ThreadItemType.Transaction) // Transaction
                {
                    // We need initial transaction ID for reply function. The first transaction is always the original message thread;
                    // the list runs newest first, so the last one assigned here is that original.
                    ViewModel.TransactionID = (Guid)item.TransactionID;

                    // Each transaction is fetched with an awaited call inside the loop, so a
                    // thread with N transactions makes N requests one after another.
                    var summaryItem = await BuildTransactionSummary(ViewModel.TrackingID, (Guid)item.TransactionID, item.AuthorContact.ContactName, item.AddDateTime);
                    SummaryModels.Add(summaryItem);
                }
                else if (item.ThreadItemType == ThreadItemType.SecureMessage) // Secure Message
                {
                    // Secure messages carry their own text, so they are built locally without a
                    // fetch.
                    ThreadTransactionSummaryViewModel summary = new ThreadTransactionSummaryViewModel()
                    {
                        From = item.AuthorContact.ContactName,
                        SecureMessageText = item.MessageText,
                        DateSent = item.AddDateTime,
                        IsSecureMessage = true
                    };
                    SummaryModels.Add(summary);

                }
            }

            // Mark read
            if (ViewModel.MessageID != null)
            {
                // Marking read is skipped when the query gave no message ID.
                await ApiManager.Messaging.MarkMessageRead(ServiceHelper.MessageServiceId.Value, ViewModel.MessageID.Value);
            }

            // Bind transaction summaries.
            ViewModel.TransactionSummaries = SummaryModels;
            await ProcessTransactionSummaries();
        }

        public async System.Threading.Tasks.Task LoadV2Thread()
        {
            var transactionSummaries = await ApiManager.Messaging.GetThreadTransactionSummaries(
                ServiceHelper.MessageServiceId.Value,
                ViewModel.TrackingID);

            SummaryModels.Clear();
            // Records are read in reverse so that the newest summary is added first, matching the
            // V3 ordering.
            foreach(MessageTransactionSummary transactionSummary in transactionSummaries.Records.Reverse())
            {
                var summaryItem = await BuildTransactionSummary(
                    transactionSummary.TrackingID,
                    transactionSummary.TransactionID,
                    transactionSummary.Sender,
                    transactionSummary.DateSent);

                SummaryModels.Add(summaryItem);
            }

            ViewModel.TransactionSummaries = SummaryModels;
            await ProcessTransactionSummaries();
            // The V2 path never sets TransactionID, so this uses the value carried in the query
            // parameter; marking read happens only after the page is bound.
            await ApiManager.Messaging.MarkRead(ServiceHelper.MessageServiceId.Value, ViewModel.TrackingID, (Guid)ViewModel.TransactionID);
        }

        // Build transaction view for V3 and V2
        private async System.Threading.Tasks.Task<ThreadTransactionSummaryViewModel> BuildTransactionSummary(int trackingId, Guid transactionId, string sender, DateTime dateSent)
        {
            // The full transaction is fetched for its Data, which the summary list does not
            // provide.
            var transaction = await ApiManager.Messaging.GetTransaction(ServiceHelper.MessageServiceId.Value, trackingId, transactionId);

            ThreadTransactionSummaryViewModel summary = new ThreadTransactionSummaryViewModel()
            {
                From = sender,
                DateSent = dateSent,
                Data = transaction.Data
            };

            // The status message is copied only when the transaction asks for it to be shown.
            if(transaction.ShouldDisplayStatusMessage)
            {
                summary.StatusMessage = transaction.StatusMessage;
            }

            if(LastTransaction == null)
            {
                LastTransaction = transaction;
            }

            return summary;
        }

        // Split reply handling for V3 and V2
        private async System.Threading.Tasks.Task ProcessTransactionSummaries()
        {
            // A case-insensitive match drops exactly three characters, so "RE: Invoice" becomes "
            // Invoice" with its leading space kept.
            if(ServiceHelper.MessageServiceVersion == 3)
            {
                // Remove Re: - we don't need prefix Re: - it's built into display string.
                if (ViewModel.Subject.ToLower().StartsWith("re:"))
                {
                    ViewModel.Subject = ViewModel.Subject.Substring(3);
                }
            }                

            // The last item is the oldest one; with a single summary, its flag keeps whatever
            // default the view model gives it.
            if (ViewModel.TransactionSummaries.Count > 1)
            {
                ViewModel.TransactionSummaries.Last().IsNotLastItem = false;
            }    
            
            if(ServiceHelper.MessageServiceVersion == 2)
            {
                // The server's next step decides whether a V2 reply form exists at all.
                processStep = await ApiManager.Messaging.RetrieveThreadNextStep(ServiceHelper.MessageServiceId.Value, ViewModel.TrackingID);

                replyFormExists = processStep != null;
                // Check if we need to show and enable Reply functionality.
                if (replyFormExists && ViewModel.ThreadStatus == ThreadStatus.Open && LastTransaction.Status == MessageTransactionStatus.Rejected)
                {
                    // AllowReply is only ever raised here; replying needs a form, an open thread
                    // and a rejected newest transaction, and otherwise the deserialized value
                    // stands.
                    ViewModel.AllowReply = true;
                }
            }


            if(ServiceHelper.MessageServiceVersion == 3)
            {
                // V3 always turns AllowReply off.
                ViewModel.AllowReply = false;
            }

            // Resetting here closes the inline editor after a reload that follows a sent reply.
            ViewModel.IsReplying = false;

            // Binding happens only after every flag is settled, so the view never shows a
            // half-built state.
            BindingContext = ViewModel;

            if (ViewModel.NotificationID != null)
            {
                // This finds the original notification from browser (Secure Messaging old) through to Xamarin and then
                // marks it as read - hiding it from the indicator tab indicator count.
                await ApiManager.Messaging.MarkNotificationViewed(ServiceHelper.MessageServiceId.Value, ViewModel.TrackingID, (Guid)ViewModel.TransactionID, ViewModel.NotificationID, true);
            }
        }

        // Replying is quite different between V2 and V3
        // V3 is a simple textbox type reply
        // V2 goes into a form drive Express Reply
        private async void OnReplyButtonClicked(object sender, EventArgs e)
        {
            // V3 only opens the inline editor; sending happens in OnSendButtonClicked.
            if (ServiceHelper.MessageServiceVersion == 3)
            {
                ViewModel.IsReplying = true;
            }

            if (ServiceHelper.MessageServiceVersion == 2 && replyFormExists)
            {
                // V2 hands the thread identifiers and the process step's object to the
                // express-reply page as serialized JSON in the route.
                ExrReply reply = new ExrReply()
                {
                    serviceId = ServiceHelper.MessageServiceId.Value,
                    TrackingID = ViewModel.TrackingID,
                    TransactionID = ViewModel.TransactionID,
                    objectId = processStep.ObjectID
                };

                await navigationService.GoToPageAsync(Routes.ExpressReplyWithParams, JsonConvert.SerializeObject(reply));
            }
        }

        private async void OnSendButtonClicked(object sender, EventArgs e)
        {
            if (ServiceHelper.MessageServiceVersion == 3)
            {
                // Only V3 sends from this page; CreateMessage reports success as a bool.
                var didSend = await ApiManager.Messaging.CreateMessage(ServiceHelper.MessageServiceId.Value, ViewModel.TrackingID, ViewModel.ReplyText);

                if (didSend)
                {
                    // The snackbar is not awaited, so the reload starts while it is still showing.
                    XF.Material.Forms.UI.Dialogs.MaterialDialog.Instance.SnackbarAsync(HxResources.MessageSendSuccessMessage);
                    // Reloading rebuilds the view model from the query and re-reads the thread, so
                    // the new message appears and the editor closes.
                    await LoadDataAsync();
                }
                else
                {
                    // On failure there is no reload, so the typed reply text stays in place for
                    // another try.
                    await Alert(HxResources.MessageErrorDialogTitle, HxResources.MessageSendErrorDialogMessage, HxResources.OkText);
                }
            }
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            // Hides the editor without clearing ReplyText, so reopening it shows the earlier
            // draft.
            ViewModel.IsReplying = false;
        }        
    }
}
