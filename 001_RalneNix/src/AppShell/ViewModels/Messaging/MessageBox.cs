using FFImageLoading.Transformations;
using RalneNix.Api;
using RalneNix.Auth;
using RalneNix.AppShell.Navigation.Tabs;
using RalneNix.AppShell.ViewModels;
using RalneNix.Common;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Eligibility;
using RalneNix.Models.Messaging;
using RalneNix.Resources.Constants;
using RalneNix.Resources.Icons;
using RalneNix.Resources.Utilities.Extensions;
using RalneNix.AppShell.Views;
using RalneNix.AppShell.Views.AccountServices;
using RalneNix.AppShell.Views.Messaging;
using RalneNix.AppShell.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Messaging
{
    /// <summary>
    /// Selects which folder a message list shows. Inbox = 0 and Sent = 1 by declaration order.
    /// </summary>
    public enum MessageBox
    {
        Inbox,
        Sent
    }
}
