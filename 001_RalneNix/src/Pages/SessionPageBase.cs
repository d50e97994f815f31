/*
 * Base for session pages that copies the current context's system services and builds the toolbar
 * once, in the constructor. Toolbar items are added only when the application state is Private.
 * Messaging and profile items appear when their service is active and switch the navigation root
 * to that service. A logout item is always added in that state. Later changes to the state or to
 * service activity do not update pages that already exist.
 */
using System;
using RalneNix.Core;
using Xamarin.Forms;

namespace RalneNix.Pages
{
    public class SessionPageBase : PageBase
    {
        /// <summary>
        /// Captured at construction time, so the click handlers use the services that were current
        /// when the page was built.
        /// </summary>
        protected Models.SystemServices SystemServices;
        /// <summary>
        /// Hides the inherited App member and casts the running application to this app's App type.
        /// </summary>
        public new App App => (App)Application.Current;

        public SessionPageBase()
        {
            SystemServices = HxContext.Current.SystemServices;
            SetupToolbar();
        }

        private void SetupToolbar()
        {
            if (HxContext.Current.ApplicationState == Models.ApplicationState.Private)
            {
                if (HxContext.Current.SystemServices.Messaging.IsActive)
                {
                    var messageItem = new ToolbarItem
                    {
                        Icon = "ic_email",
                        Order = ToolbarItemOrder.Primary,
                        Priority = 0
                    };
                    messageItem.Clicked += MenuMessaging_Activated;
                    ToolbarItems.Add(messageItem);
                }

                if (HxContext.Current.SystemServices.Profile.IsActive)
                {
                    var profileItem = new ToolbarItem
                    {
                        Icon = "ic_account_circle",
                        Order = ToolbarItemOrder.Primary,
                        Priority = 1
                    };
                    profileItem.Clicked += MenuProfile_Activated;
                    ToolbarItems.Add(profileItem);
                }

                var logoutItem = new ToolbarItem
                {
                    Icon = "ic_power_settings_new",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 2,
                    AutomationId = "LogoutIcon"
                };
                logoutItem.Clicked += MenuLogout_Activated;
                ToolbarItems.Add(logoutItem);
            }
        }

        /// <summary>
        /// An async void event handler, so an exception thrown by SetRootService is not returned to
        /// any caller.
        /// </summary>
        private async void MenuMessaging_Activated(object sender, EventArgs e)
        {
            await NavigationController.Current.SetRootService(SystemServices.Messaging);
        }

        private async void MenuProfile_Activated(object sender, EventArgs e)
        {
            await NavigationController.Current.SetRootService(SystemServices.Profile);
        }

        private void MenuLogout_Activated(object sender, EventArgs e)
        {
            NavigationController.Current.LogOut();
        }
    }
}
