/*
 * Shell page whose constructor builds its compiled XAML and then stores itself in MessageSend; the
 * processdetail navigation query value goes to qpSelectedProcess.
 */
using RalneNix.AppShell.Components.ExrFieldCards;
using RalneNix.AppShell.ViewModels.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty("qpSelectedProcess", "processdetail")]
    public partial class MessagingSendPage : BaseShellPage
    {
        public MessagingSendPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the stored page already has its XAML elements.
            MessageSend = this;
        }

    }
}
