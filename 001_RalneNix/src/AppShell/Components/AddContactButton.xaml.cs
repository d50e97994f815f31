using System;
using System.Windows.Input;
using RalneNix.AppShell.ViewModels;
using RalneNix.Core;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Components
{
    /// <summary>
    /// Add contact button.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddContactButton : StackLayout
    {
        /// <summary>
        /// Starts false and is only ever set true, by DisableContactsButton.
        /// </summary>
        private bool _contactAdded;
        private ICommand _addContactCommand;

        #region Properties

        private bool ContactAdded
        {
            get => _contactAdded;
            set
            {
                if (_contactAdded == value) return;
                _contactAdded = value;
                OnPropertyChanged();
            }
        }

        public ICommand AddContactCommand
        {
            get => _addContactCommand;
            set
            {
                if (Equals(_addContactCommand, value)) return;
                _addContactCommand = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Bindable Properties

        public static readonly BindableProperty PhoneContactProperty =
            BindableProperty.Create(
                nameof(PhoneContact),
                typeof(IPhoneContactViewModel),
                typeof(AddContactButton));

        public IPhoneContactViewModel PhoneContact
        {
            private get => (IPhoneContactViewModel) GetValue(PhoneContactProperty);
            set
            {
                // Bindings call SetValue directly, so this check and OnPropertyChanged run only
                // when code assigns the property.
                if (Equals(PhoneContact, value)) return;
                SetValue(PhoneContactProperty, value);
                OnPropertyChanged();
            }
        }

        #endregion

        public AddContactButton()
        {
            InitializeComponent();

            AddContactCommand = new Command(AddToContacts);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // check to see if contact is already saved or not
            if (!string.IsNullOrEmpty(PhoneContact?.Get()?.Name))
            {
                CheckContactButton();
                // display button only after the contact is set
                IsVisible = true;
            }
        }

        /// <summary>
        /// Started without awaiting from OnBindingContextChanged; it can only switch to the saved
        /// state, never back.
        /// </summary>
        private async void CheckContactButton()
        {
            // see if the contact exists
            if (await DependencyService.Get<IContactsService>().ContactExists(PhoneContact?.Get()))
                DisableContactsButton();
        }

        private void DisableContactsButton()
        {
            // contact exists so avoid pop up
            SaveContactImage.IsVisible = false;
            // Both buttons share AddContactCommand, so tapping the saved icon reaches the else
            // branch of AddToContacts and shows the already-added alert.
            ContactSavedImage.IsVisible = true;
            ContactAdded = true;
        }

        /// <summary>
        /// ContactAdded is set before AddContact runs, so later taps take the else branch and
        /// AddContact is not repeated.
        /// </summary>
        private async void AddToContacts()
        {
            // see if contact has already been added
            if (!ContactAdded)
            {
                // Set before the add, so a second tap while it runs takes the else branch.
                ContactAdded = true;
                // add contact
                var displayText = await DependencyService.Get<IContactsService>().AddContact(PhoneContact.Get());
                // indicate contact has been added
                DisableContactsButton();
                // inform user
                await Application.Current.MainPage.DisplayAlert("Add Contact", displayText, "Close");
                // Recorded only on the add path, after the user closes the alert.
                Analytics.TrackEvent("App.Contact.Add");
            }
            // or let them know they've already added the contact
            else
                await Application.Current.MainPage.DisplayAlert("Add Contact", "Contact already added.", "Close");
        }
    }
}
