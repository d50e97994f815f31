/*
 * Drives the side menu. It flattens the user's navigation for the home service into one list of
 * items and fills a header with a name and a type. On the first appearance the page loads the list
 * and then the header. On each appearance it listens for a NavigationRefresh message from
 * ProfileManager to reload, and it stops listening when it disappears. Picking a service, the
 * settings item, the user name or the plan button replaces the root page and sends MenuToggle with
 * false.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateMenuPage : SessionPageBase
    {
        /// <summary>
        /// Holds MenuItemsListView so the selection handler can clear the selection.
        /// </summary>
        public ListView ListView;
        /// <summary>
        /// Set only after the first refresh finishes, so a later appearance loads again if an
        /// earlier one did not get that far.
        /// </summary>
        private bool isInitialized;

        #region Properties
        private ObservableCollection<NavItem> menuItems;
        public ObservableCollection<NavItem> MenuItems
        {
            get => menuItems;
            set
            {
                // Assigning the same collection raises no PropertyChanged.
                if (Equals(menuItems, value)) 
                    return;

                menuItems = value;
                OnPropertyChanged();
            }
        }

        private string userName;
        public string UserName
        {
            get => userName;
            set
            {
                // Ordinal comparison, and two nulls count as equal, so only a real change notifies
                // the binding.
                if (string.Equals(userName, value, StringComparison.Ordinal))
                    return;

                userName = value;
                OnPropertyChanged();
            }
        }

        private string userType;
        public string UserType
        {
            get => userType;
            set
            {
                if (string.Equals(userType, value, StringComparison.Ordinal))
                    return;
                userType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Falls back to false when there is no ProfileManager. It is read fresh each time and
        /// raises no change notification.
        /// </summary>
        public bool UseProfileSelector => RalneNix.Core.HxContext.Current.ProfileManager?.UseProfileSelector ?? false;

        #endregion
        public PrivateMenuPage()
        {
            InitializeComponent();
            ListView = MenuItemsListView;

            BindingContext = this;
            // Created once here. Later refreshes clear and refill this same instance, so the
            // binding never has to switch collections.
            MenuItems = new ObservableCollection<NavItem>();

            Appearing += async (sender, args) =>
            {
                // Every appearance subscribes again, since a disappearance unsubscribes;
                // isInitialized keeps later appearances from reloading the menu.
                MessagingCenter.Subscribe<ProfileManager>(this, Constants.MessageTypes.NavigationRefresh,
                    async (s) => { await RefreshMenuAsync(); });

                if (!isInitialized)
                {
                    // The first appearance loads the menu.
                    await RefreshMenuAsync();

                    isInitialized = true;
                }
            };

            Disappearing += (sender, args) =>
            {
                MessagingCenter.Unsubscribe<ProfileManager>(this, Constants.MessageTypes.NavigationRefresh);
            };

            // Tapping the user name goes to the home page.
            UserNameLabel.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await GoHome()) });

            // When responsible-party mode is on, the button shows a text looked up by key instead
            // of its default.
            if(HxContext.Current.SiteSettings.ResponsiblePartyEnabled)
            {
                SelectPlanButton.Text = GetString("OtherResponsiblePartySelectorButtonText");
            }
        }

        /// <summary>
        /// The list loads before the header. The header loads even when the list step has logged
        /// the user out and returned.
        /// </summary>
        private async Task RefreshMenuAsync()
        {
            await RefreshMenuListAsync();
            await RefreshMenuHeaderAsync();
        }

        private async Task RefreshMenuHeaderAsync()
        {
            // The header comes from the API user when there is no profile selector, or else from
            // the profile manager's current display item.
            if (!UseProfileSelector)
            {
                var user = await ApiManager.User.GetUserAsync(SystemServices.Home.ServiceId);
                UserName = user.FullName;
                UserType = user.TypeString;
            }
            else
            {
                UserName = HxContext.Current.ProfileManager.CurrentDisplayItem.MenuTitle;
                UserType = HxContext.Current.ProfileManager.CurrentDisplayItem.MenuDescription;
            }
        }

        private async Task RefreshMenuListAsync()
        {
            var userNav = await ApiManager.Navigation.GetUserNavAsync(SystemServices.Home.ServiceId);

            if (userNav == null)
            {
                // Sign out since this shouldn't be null.  There should always be at least one option
                NavigationController.Current.LogOut();
                return;
            }

            //v2.3.8 - Filter out hidden items
            foreach (var programNavItem in userNav)
            {
                // Keeps only services whose MobileStatus equals Active and replaces each program's
                // Items with the filtered list.
                programNavItem.Items = programNavItem.Items.Where(serviceNavItem => serviceNavItem.MobileStatus == (int)ServiceInfo.ServiceStatusType.Active).ToList();
            }

            // Drops programs that have no active services left. For example, a program with three
            // services, two of them inactive, keeps one.
            userNav = userNav.Where(programNavItem => programNavItem.Items.Count > 0).ToList();

            // The list is rebuilt from scratch, so items that are gone from the new navigation
            // disappear.
            MenuItems.Clear();

            foreach (var item in userNav)
            {
                //v2.3.8 Hide Program Labels if only 1 option.
                if(item.HideSingleService && item.Items.Count == 1)
                {
                    // That single service becomes one top-level ServiceNavItem with the program's
                    // text and the service's Url. No program header is shown for it.
                    MenuItems.Add(new ServiceNavItem() { TopLevel=true, DisplayText = item.DisplayText, Url = item.Items[0].Url });
                    continue;
                }

                // Otherwise the program item comes first, followed by each of its services in
                // order, all in one flat list.
                MenuItems.Add(item);

                foreach (var svcItem in item.Items)
                {
                    MenuItems.Add(svcItem);
                }
            }

            //v2.3.0
            if (HxContext.Current.BiometricAuthEnabled)
            {
                // Settings is added last, after all program entries.
                MenuItems.Add(new SettingsNavItem() { DisplayText = "Settings" });
            }
        }

        private async Task GoHome()
        {
            var router = new PageRouter();
            var page = router.GetPage(HxContext.Current.SystemServices.Home);
            await NavigationController.Current.SetRootPageAsync(page);

            // Closes the menu after the home page has been set.
            MessagingCenter.Send<Page, bool>(this, Constants.MessageTypes.MenuToggle, false);
        }

        private async void SelectPlan_Clicked(object sender, EventArgs e)
        {
            // Closes the menu first, then shows the profile change page.
            MessagingCenter.Send<Page, bool>(this, Constants.MessageTypes.MenuToggle, false);

            await NavigationController.Current.SetRootPageAsync(new ChangeProfilePage());
        }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises this event again with null,
            // and this check ends that second call.
            if (e.SelectedItem == null)
                return;

            // Program header items match neither type, so they only close the menu and get
            // deselected.
            if (e.SelectedItem is ServiceNavItem serviceNav)
            {
                await SelectService(serviceNav);
            }
            else if (e.SelectedItem is SettingsNavItem)
            {
                await SelectSettings();
            }

            MessagingCenter.Send<Page, bool>(this, Constants.MessageTypes.MenuToggle, false);

            // Manually deselect item.
            ListView.SelectedItem = null;
        }

        private async Task SelectSettings()
        {
            await NavigationController.Current.SetRootPageAsync(new SettingsPage());
        }
        private async Task SelectService(ServiceNavItem userNavService)
        {
            var router = new PageRouter();

            // The page comes from the service Url. When it is null, an error is shown and the root
            // page stays the same.
            var page = await router.GetPageAsync(userNavService.Url);

            if (page != null)
            {
                // The page title is the menu item's text.
                page.Title = userNavService.DisplayText;

                await NavigationController.Current.SetRootPageAsync(page);
            }
            else
            {
                NavigationController.Current.ShowError();
            }
        }
    }
}
