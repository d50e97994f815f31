/*
 * Shows a given page as the detail of a master-detail layout, wrapped in a navigation page. Any
 * Page can open or close the master menu by sending a MenuToggle message carrying a bool. The
 * subscription exists only while this page is shown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateMasterPage : MasterDetailPage
    {
        public PrivateMasterPage (PageBase page)
        {
            InitializeComponent();

            Detail = new NavigationPage(page);
        }

        #region Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed on each appearance, as each disappearance removes the subscription.
            AddSubscriptions();
        }

        protected override void OnDisappearing()
        {
            RemoveSubscriptions();

            base.OnDisappearing();
        }
        #endregion

        private void AddSubscriptions()
        {
            MessagingCenter.Subscribe<Page, bool>(this, Constants.MessageTypes.MenuToggle, (sender, show) =>
            {
                // True slides the master menu in and false hides it.
                IsPresented = show;
            });
        }

        private void RemoveSubscriptions()
        {
            // A hidden page no longer reacts to toggle messages.
            MessagingCenter.Unsubscribe<Page, bool>(this, Constants.MessageTypes.MenuToggle);
        }
    }
}
