/*
 * Shows the sent-messages folder by binding a folder view model to the sent box, then on each load
 * records an analytics event and loads messages newest first.
 */
using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Core;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingSentPage : BaseShellPage {
        public MessagingSentPage() {
            InitializeComponent();

            // LoadDataAsync casts the binding context back to this type, so it must remain a
            // MessagingFolderViewModel.
            BindingContext = new MessagingFolderViewModel(
                ApiManager.Messaging, HxContext.Current.MobileExrProcess, MessageBox.Sent, null, ApiManager.ExpressRequest);
        }

        protected override async Task LoadDataAsync() {
            Analytics.TrackEvent("Messaging.Sent.Viewed");
            await ((MessagingFolderViewModel)BindingContext).LoadData("Newest first");
        }
    }
}
