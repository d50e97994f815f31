using RalneNix.Handlers;
using RalneNix.Logging;
using RalneNix.Models;
using RalneNix.Services.Interfaces;
using RalneNix.ViewModels;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Benefits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BenefitsDetailPage : BaseMemberShellPage
    {
       
    }
}
