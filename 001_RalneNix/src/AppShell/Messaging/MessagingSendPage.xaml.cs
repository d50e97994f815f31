/*
 * A Xamarin.Forms Shell page for composing and sending a message. It receives a process value as a
 * Shell query parameter, and its constructor builds a MessageSendViewModel as the binding context.
 * LoadDataAsync then either loads form data for that query value or initialises a blank form. The
 * remaining event handlers forward picker, radio button and checkbox input to the view model, or
 * let a row's container act for its first child control.
 */
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels.Messaging;
using RalneNix.Core;
using RalneNix.Models.Messaging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.AppShell.Navigation;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpSelectedProcess), Routes.ProcessDetailParam)]
    [SuppressMessage("ReSharper", "AsyncVoidEventHandlerIsBad")]
    public partial class MessagingSendPage : BaseShellPage
    {
        
        private string _selectedProcess;

        //getting the recorded query parameter
        public string qpSelectedProcess
        {
            get { return _selectedProcess; }

            set
            {
                // An ordinal comparison means re-assigning the same value raises no
                // PropertyChanged.
                if (string.Equals(_selectedProcess, value, StringComparison.Ordinal))
                    return;

                _selectedProcess = value;
                OnPropertyChanged(nameof(qpSelectedProcess));
            }
        }

        protected override bool RequiresNavbarIcons => false;

        private Guid? _processId;

        public MessagingSendPage()
        {
            InitializeComponent();

            // Read once at construction, so later changes to the context's process aren't picked
            // up; this is null when HxContext.Current is null.
            _processId = HxContext.Current?.MobileExrProcess;

            // Nullable.Value throws if MessageServiceId has no value, so a service id must be set
            // before this page is created.
            BindingContext = new MessageSendViewModel(ApiManager.Messaging, ServiceHelper.MessageServiceId.Value, _processId,this, ApiManager.ExpressRequest);
        }

        protected override async Task LoadDataAsync()
        {
            // A query parameter takes precedence over the context's process. With neither a query
            // value nor a service id, no data is loaded.
            if (qpSelectedProcess != null)
            {
                await ((MessageSendViewModel) BindingContext).LoadExrFormData(qpSelectedProcess);
            }
            else if (ServiceHelper.MessageServiceId.HasValue)
            {
                // InitForm runs only when the current context has a process; otherwise the form
                // stays empty.
                if(HxContext.Current.MobileExrProcess.HasValue)
                    await ((MessageSendViewModel) BindingContext).InitForm();   
            }

        }

        /// <summary>
        /// Makes the Send command re-check whether it can execute after each form edit; the cast
        /// assumes the command is a Xamarin.Forms Command.
        /// </summary>
        private void Form_Changed(object sender, EventArgs e)
        {
            ((Command)((MessageSendViewModel)BindingContext).SendMessageCommand).ChangeCanExecute();
        }
        
        private void AssignPickerValues(object sender, EventArgs e)
        {
            var model = (DropDownItem) ((Picker) sender).SelectedItem;

            ((MessageSendViewModel) BindingContext).AssignPickerValue(model);
        }

        /// <summary>
        /// Tapping the row focuses its first child picker, which opens the picker's selection list.
        /// </summary>
        private void ChevronButtonTapped(object sender, EventArgs e)
        {
            var sl = sender as StackLayout;

            if (sl is null)
            {
                return;
            }

            if (sl.Children == null)
                return;

            var pickerview = sl.Children.FirstOrDefault() as Picker;

            pickerview.Focus();
        }

        private void MaterialRadioButtonSelectedChanged(object sender, XF.Material.Forms.UI.SelectedChangedEventArgs e)
        {
            if (sender == null)
                return;

            // The button's text is the value passed to the view model for validation.
            var radioButton = sender as XF.Material.Forms.UI.MaterialRadioButton;
            ((MessageSendViewModel)BindingContext).ValidateRadioButton(radioButton.Text);
        }

        /// <summary>
        /// Flips the selection of the row's first child checkbox, so the whole row works as the tap
        /// target.
        /// </summary>
        private void CheckBoxTapped(object sender, EventArgs e)
        {
            var sl = sender as StackLayout;

            if (sl is null)
            {
                return;
            }

            if (sl.Children == null)
                return;

            var checkBox = sl.Children.FirstOrDefault() as XF.Material.Forms.UI.MaterialCheckbox;

            checkBox.IsSelected = !checkBox.IsSelected;

        }
    }
}
