using RalneNix.AppShell.Services.Messaging;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Controller;
using XF.Material.Forms.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpSelectedProcess), "processdetail")]
    public partial class MessagingSendPage : BaseShellPage
    {
    }
}
