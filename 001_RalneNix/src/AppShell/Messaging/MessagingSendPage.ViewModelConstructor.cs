/*
 * Builds the message-sending page and binds it to a new MessageSendViewModel that is handed the
 * page itself.
 */
using RalneNix.AppShell.Interfaces;
using RalneNix.AppShell.InternalLogic;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Config;
using RalneNix.Models.GestioneUtenti;
using RalneNix.Models.Messaging;
using RalneNix.Resx;
using RalneNix.Services;
using RalneNix.Services.ApiServices;
using Plugin.LatestVersion;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [QueryProperty("qpSelectedProcess", "processdetail")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingSendPage : BaseShellPage
    {
        /// <summary>
        /// Casts BindingContext on every read, so it returns null before binding and throws if
        /// BindingContext is later set to another type.
        /// </summary>
        public MessageSendViewModel ViewModel
        {
            get
            {
                return (MessageSendViewModel)BindingContext;
            }
        }

        public MessagingSendPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so XAML-declared controls already exist when the
            // view model receives the page.
            BindingContext = new MessageSendViewModel(this);
        }
    }
}
