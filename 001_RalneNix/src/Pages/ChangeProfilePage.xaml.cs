/*
 * Lets the user choose a profile from the profile manager's display items. A click selects that
 * profile locally while the loader is shown. If MobileX is enabled, it then logs in through the
 * navigation controller with the stored login result. Otherwise it broadcasts a navigation refresh
 * and replaces the root page with the page for the default private service.
 */
using System;
using System.Collections.Generic;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Profiles;
using RalneNix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeProfilePage : SessionPageBase
    {
        public IEnumerable<ProfileDisplayItem> ProfileDisplayItems => HxContext.Current.ProfileManager.DisplayItems;
        /// <summary>
        /// Filled from the current connection info when the page is built; the overloaded
        /// constructor replaces it.
        /// </summary>
        private LoginResult LoginResult = HxContext.Current.ApiManagerConnectionInfo.LoginResult;

        public ChangeProfilePage()
        {
            // Assign bindingContext
            BindingContext = this;

            // Initialize components
            InitializeComponent();

            // Hide the navigation bar
            NavigationPage.SetHasNavigationBar(this, false);

            // Show the dynamic texts
            if (HxContext.Current.SiteSettings.ResponsiblePartyEnabled)
            {
                // When the responsible-party setting is off, the title and description keep
                // whatever the XAML sets.
                SelectPlanText.Text = GetString("ResponsiblePartySelectorTitleText");
                SelectPlanDescription.Text = GetString("ResponsiblePartyDescription");
            }
        }

        public ChangeProfilePage(LoginResult loginResult = null): this()
        {
            // Runs after this(), so it overwrites the field initializer's value; passing null
            // explicitly leaves Login with a null result.
            this.LoginResult = loginResult;
        }

        private async void SelectProfileButton_Clicked(object sender, EventArgs e)
        {
            // Clicks from any other kind of sender do nothing.
            if (sender is SelectProfileButton button)
            {
                // Show the loader
                await ErrorHandlingPage.ShowLoaderAsync(async () => {

                    // Select the profile locally
                    await HxContext.Current.ProfileManager.SelectProfile(button.ProfileId);

                    // The profile-selection flag is set before Login so the login flow knows it
                    // came from this page.
                    if (HxContext.Current.MobileXEnabled)
                    {
                        // Navigation from entry page
                        HxContext.Current.ProfileSelectionMode = true;

                        // Login to the API and set root page depending on the answers
                        await NavigationController.Current.Login(LoginResult);
                    }
                    else
                    {
                        // Notify navigation is refreshed
                        MessagingCenter.Send(HxContext.Current.ProfileManager, Constants.MessageTypes.NavigationRefresh);

                        // Navigation from Menu or disconnected
                        var router = new PageRouter();
                        // The root page is swapped only after the refresh message has been sent.
                        var rootPage = router.GetPage(HxContext.Current.DefaultPrivateService);
                        await NavigationController.Current.SetRootPageAsync(rootPage);
                    }

                });
            }
        }
    }
}
