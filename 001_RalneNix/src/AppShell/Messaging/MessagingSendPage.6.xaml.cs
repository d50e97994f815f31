using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [QueryProperty("qpSelectedProcess", "processdetail")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingSendPage : BaseShellPage
    {
    }
}
