/*
 * Shows the messaging Inbox. The page builds a MessagingFolderViewModel for MessageBox.Inbox and
 * passes itself as the dialog service. LoadDataAsync logs an analytics event, then loads the
 * folder newest first.
 */
using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Core;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingInboxPage : BaseShellPage {
        public MessagingInboxPage() {
            InitializeComponent();

            BindingContext = new MessagingFolderViewModel(
                ApiManager.Messaging, HxContext.Current.MobileExrProcess, MessageBox.Inbox, this, ApiManager.ExpressRequest);
        }

        protected override async Task LoadDataAsync() {
            Analytics.TrackEvent("Messaging.Inbox.Viewed");
            // The same label becomes the folder's current sort, and the sort popup opens on it.
            await ((MessagingFolderViewModel)BindingContext).LoadData("Newest first");
        }
    }
}
