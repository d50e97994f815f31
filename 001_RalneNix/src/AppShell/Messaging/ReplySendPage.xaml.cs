/*
 * Code-behind for a reply form page. It holds four identifier properties that raise a change
 * notification only when the value actually changes. It builds a ReplySendViewModel over the
 * messaging API and the page, and asks it to InitForm when data loads. Event handlers pass picker
 * selections and radio button text to the view model and re-check whether the reply command can
 * run. Taps on a containing StackLayout focus its first Picker or flip its first MaterialCheckbox.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Models.Messaging;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplySendPage : BaseShellPage
    {
		private Guid _serviceId;
		public Guid serviceId
		{
			get => _serviceId;
			set
			{
				if (_serviceId == value)
					return;

				_serviceId = value;
				OnPropertyChanged();
			}
		}

		private int _TrackingID;
		public int TrackingID
		{
			get => _TrackingID;
			set
			{
				if (_TrackingID == value)
					return;

				_TrackingID = value;
				OnPropertyChanged();
			}
		}

		private Guid? _TransactionID;
		public Guid? TransactionID
		{
			get => _TransactionID;
			set
			{
				// Nullable Equals compares by value, so assigning null over null or the same Guid
				// again raises no notification.
				if (_TransactionID.Equals(value)) 
					return;

				_TransactionID = value;
				OnPropertyChanged();
			}
		}

		private Guid _objectId;
		public Guid objectId
		{
			get => _objectId;
			set
			{
				if (_objectId == value)
					return;

				_objectId = value;
				OnPropertyChanged();
			}
		}

		public ReplySendPage()
        {
            InitializeComponent();
            BindingContext = new ReplySendViewModel(ApiManager.Messaging, this);
        }

        protected override async Task LoadDataAsync()
        {
            // Shell has set the ids from the query (ApplyQueryAttributes) before the page appears.
            await ((ReplySendViewModel)BindingContext).InitForm();
        }

        private void Form_Changed(object sender, EventArgs e)
        {
            ((Command)((ReplySendViewModel) BindingContext).ReplyCommand).ChangeCanExecute();
        }

        private void AssignPickerValues(object sender, EventArgs e)
        {
            DropDownItem item = (DropDownItem)((Picker)sender).SelectedItem;
            ((ReplySendViewModel)BindingContext).AssignPickerValue(item);
        }

        private void ChevronButtonTapped(object sender, EventArgs e)
        {
            // The tapped layout's first child is expected to be the Picker. An empty layout or
            // another first child leaves the cast null.
            if (!(sender is StackLayout stacklayout)) 
                return;
            if (stacklayout.Children == null)
                return;
            (stacklayout.Children.FirstOrDefault() as Picker).Focus();
        }

        private void MaterialRadioButtonSelectedChanged(object sender, SelectedChangedEventArgs e)
        {
            if(sender == null)
                return;

            MaterialRadioButton rb = (sender as MaterialRadioButton);
            ((ReplySendViewModel)BindingContext).ValidateRadioButton(rb.Text);
        }

        private void CheckBoxTapped(object sender, EventArgs e)
        {
            if (!(sender is StackLayout stacklayout))
                return;
            if (stacklayout.Children == null)
                return;
            MaterialCheckbox chkbox = stacklayout.Children.FirstOrDefault() as MaterialCheckbox;
            // Toggling here lets a tap anywhere on the row flip the checkbox, not only on the box
            // itself.
            chkbox.IsSelected = !chkbox.IsSelected;
        }
    }
}
