/*
 * Drives the screen for sending a message. The form is loaded in one of two ways: InitForm starts
 * a process and loads its form, and LoadExrFormData replaces the process id and fetches an express
 * request form. Both then copy each drop-down's FieldTag onto its options, so that
 * AssignPickerValue can find the form item an option belongs to. SendMessage validates the items,
 * gathers their values into a map keyed by FieldTag and starts a thread with it. It then either
 * shows a snackbar and navigates back, or shows an error alert. ValidateRadioButton keeps radio
 * buttons that share a FieldTag mutually exclusive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Models.Messaging;
using RalneNix.Api;
using RalneNix.Core;
using RalneNix.Pages;
using Microsoft.AppCenter.Analytics;
using System.Windows.Input;
using RalneNix.AppShell.Services;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;
using RalneNix.Properties;
using Xamarin.Essentials;
using RalneNix.AppShell.Helpers;
using System.Text.RegularExpressions;

namespace RalneNix.AppShell.ViewModels.Messaging
{
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public class MessageSendViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved through DependencyService in the constructor, unlike the other collaborators,
        /// which are passed in.
        /// </summary>
        private readonly IShellNavigationService navigationService;

        private readonly MessagingApiManager messagingApiManager;

        private ExpressRequestApiManager expressRequestApiManager;

        private readonly Guid serviceId;
        /// <summary>
        /// Not readonly, because LoadExrFormData replaces it. InitForm and SendMessage read
        /// processId.Value, so it must hold a value before either runs, or that read throws
        /// InvalidOperationException.
        /// </summary>
        private Guid? processId;

        private readonly IPageDialogService alertHelper;

        #region Observable Properties

        private Form _form;

        public Form Form
        {
            get => _form;
            set
            {
                if (Equals(_form, value)) return;

                _form = value;

                // CanSend reads Form.Question, so bindings are told to re-evaluate it whenever the
                // form is replaced.
                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(Form));
            }
        }

        private DropDownItem _selectedQuestionType;

        public DropDownItem SelectedQuestionType
        {
            get => _selectedQuestionType;
            set
            {
                if (Equals(_selectedQuestionType, value)) return;

                _selectedQuestionType = value;

                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(SelectedQuestionType));
            }
        }

        private ICommand _sendMessageCommand;

        public ICommand SendMessageCommand
        {
            get => _sendMessageCommand;
            set
            {
                if (Equals(_sendMessageCommand, value)) return;

                _sendMessageCommand = value;
                OnPropertyChanged(nameof(SendMessageCommand));
            }
        }

        private ICommand _assignPickerCommand;

        public ICommand AssignPickerCommand
        {
            get => _assignPickerCommand;
            set
            {
                if (Equals(_assignPickerCommand, value)) return;

                _assignPickerCommand = value;
                OnPropertyChanged(nameof(AssignPickerCommand));
            }
        }

        private ICommand _openWebLinkCommand;

        public ICommand OpenWebLinkCommand
        {
            get => _openWebLinkCommand;
            set
            {
                if (Equals(_openWebLinkCommand, value)) return;

                _openWebLinkCommand = value;
                OnPropertyChanged(nameof(OpenWebLinkCommand));
            }
        }
        
        /// <summary>
        /// Example: a chosen type whose Value is "" gives false whatever the question text is. This
        /// reads Form.Question, so Form must already be loaded.
        /// </summary>
        public bool CanSend => SelectedQuestionType != null
                && !string.IsNullOrEmpty(SelectedQuestionType.Value)
                && !string.IsNullOrEmpty(Form.Question.Value);

        #endregion

        public MessageSendViewModel(MessagingApiManager messagingApiManager, Guid serviceId, Guid? processId, IPageDialogService alertHelper, ExpressRequestApiManager expressRequestApiManager)
        {
            navigationService = DependencyService.Get<IShellNavigationService>();

            this.messagingApiManager = messagingApiManager;
            this.expressRequestApiManager = expressRequestApiManager;
            this.serviceId = serviceId;
            this.processId = processId;
            this.alertHelper = alertHelper;

            // Commands
            SendMessageCommand = new Command(async () => await SendMessage());
            // The command parameter arrives as object and is passed on unchanged; OpenWebLink
            // casts it to string.
            OpenWebLinkCommand = new Command(url => OpenWebLink(url));
        }

        public async Task InitForm()
        {
            Analytics.TrackEvent("Messaging.Send.Viewed"); 

            // If StartProcess returns null, Form is left as it was, which is null on a fresh
            // instance, and the check below then shows the load-error alert.
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
              
                var process = await messagingApiManager.StartProcess(serviceId, processId.Value);
                if (process != null)
                {
                    Form = await messagingApiManager.InitForm(serviceId, process.ObjectID);
                    AddFieldTagToDropDowns(Form);
                }
            });

            // A form without Question or QuestionType counts as a failed load, just like a null
            // form: the user is alerted and then sent back.
            if (Form == null || Form.Question == null || Form.QuestionType == null)
            {
                await alertHelper.Alert(HxResources.MessageErrorDialogTitle, HxResources.MessageFormLoadErrorDialogMessage, HxResources.OkText);
                await navigationService.GoBackOrHome();
            }
        }

        private async Task SendMessage()
        {
            Analytics.TrackEvent("Messaging.Send.Send"); 

            // Declared outside the lambda so that the assignment made inside the loader is visible
            // afterwards. It stays null if StartThread returns null or is never reached, which
            // leads to the error alert.
            MessageTransaction transaction = null;
            ValidateForm();
            if (!ValidateForm())
            {
                return;
            }

            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                var messageData = new MessageData();

                var allItems = new Dictionary<string, string>();

                // The first accepted item for each FieldTag wins. Example: a radio group "Contact"
                // with Email unchecked, Phone checked and Fax checked. Email is skipped as
                // unchecked, Phone is added, and Fax is skipped because its tag is already in the
                // map.
                foreach (var formItem in Form.Items)
                {
                    if (allItems.ContainsKey(formItem.FieldTag))
                    {
                        continue;
                    }

                    if (formItem.Value == null)
                    {
                        continue;
                    }

                    if (formItem.Type == "FormItemCheckBox" && formItem.Checked == false)
                    {
                        continue;
                    }

                    // Link and text items are only displayed and are never submitted, whatever
                    // their Value holds.
                    if (formItem.Type == "FormItemLink" || formItem.Type == "FormItemText")
                    {
                        continue;
                    }

                    if (formItem.Type == "FormItemRadioButton" && formItem.Checked == false)
                    {
                        continue;
                    }

                    // Add cannot hit an existing key here because of the ContainsKey check at the
                    // top of the loop.
                    allItems.Add(formItem.FieldTag, formItem.Value);
                }

                messageData.Data = allItems;

                transaction = await messagingApiManager.StartThread(serviceId, processId.Value, messageData);
            });

            if (transaction != null)
            {
                // The snackbar is shown for 2750 ms while navigation goes back.
                MaterialDialog.Instance.SnackbarAsync(HxResources.MessageSendSuccessMessage, 2750);
                await navigationService.GoBackOrHome();
            }
            else
            {
                await alertHelper.Alert(HxResources.MessageErrorDialogTitle, HxResources.MessageSendErrorDialogMessage, HxResources.OkText);
            }
        }

        public void AssignPickerValue(DropDownItem pickedItem)
        {
            // This relies on AddFieldTagToDropDowns having stamped the option with its parent's
            // FieldTag. The first form item carrying that tag receives the picked value.
            var messageItemFormItemMatch = Form.Items.FirstOrDefault(x => x.FieldTag == pickedItem.FieldTag);

            messageItemFormItemMatch.Value = pickedItem.Value;

        }

        /// <summary>
        /// Sets IsValid on every item and returns false if any item fails; a null form fails
        /// outright. A required checkbox is valid only when checked. Any other required item needs
        /// a non-whitespace Value, so "  " fails. Items that are not required are always valid.
        /// Because failures use continue and &amp;= instead of returning early, every item is
        /// marked, not only the first bad one.
        /// </summary>
        private bool ValidateForm()
        {
            var validatePassed = true;
            if (Form == null)
                return false;
            foreach (var formItem in Form.Items)
            {
                if (formItem.Type == "FormItemCheckBox" && formItem.Required == true)
                { 
                    formItem.IsValid = formItem.Checked;
                    validatePassed &= formItem.Checked;
                    continue;
                }

                if (formItem.Required == true && string.IsNullOrWhiteSpace(formItem.Value))
                {
                    formItem.IsValid = false;
                    validatePassed = false;
                    continue;
                }
                formItem.IsValid = true;
            }
            return validatePassed;
        }

        public async Task LoadExrFormData(string formProcessId)
        {
            // Guid.Parse throws FormatException on text that is not a GUID, before any fetch is
            // made.
            processId = Guid.Parse(formProcessId);
            // Uses ServiceHelper.MessageServiceId.Value rather than the serviceId passed to the
            // constructor.
            Form = await expressRequestApiManager.GetExpressRequestForm(ServiceHelper.MessageServiceId.Value, formProcessId);
            AddFieldTagToDropDowns(Form);
        }

        /// <summary>
        /// Options are linked back to their drop-down only through this copied FieldTag;
        /// AssignPickerValue depends on it to find the matching form item.
        /// </summary>
        private void AddFieldTagToDropDowns(Form form)
        {
            if (form == null)
            {
                return;
            }
            foreach (var formItem in form.Items)
            {
                if (formItem.Type != "FormItemDropDown")
                {
                    continue;
                }
                foreach (var dropDownItem in formItem.Items)
                {
                    dropDownItem.FieldTag = formItem.FieldTag;
                }
            }
        }

        private void OpenWebLink(object url)
        {
            // Pulls the first http or https address out of the text. With no match,
            // Match.ToString() gives an empty string and the method returns without opening
            // anything.
            var webLink = Regex.Match((string)url, @"http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?")?.ToString();

            if (string.IsNullOrWhiteSpace(webLink))
            {
                return;
            }

            Xamarin.Essentials.Browser.OpenAsync(webLink);
            return;
        }

        /// <summary>
        /// While set, further calls to ValidateRadioButton return at once, so a call arriving while
        /// the loop below is setting Checked does not start a second pass.
        /// </summary>
        private bool isValidating;

        public void ValidateRadioButton(string value)
        {
            if (isValidating)
            {
                return;
            }
            isValidating = true;

            // The clicked value is matched against item labels; the first item with that label
            // sets the FieldTag group to update.
            var match = Form.Items.FirstOrDefault(item => item.Label == value);
            if (match == null)
            {
                isValidating = false;
                return;
            }

            foreach (var item in Form.Items)
            {
                if (item.FieldTag != match.FieldTag)
                {
                    continue;
                }

                // Within the group only the item whose label matches is checked. Example: items A,
                // B and C share a tag and the value is "B", so B becomes true and A and C become
                // false. Items with other tags are never touched.
                if (item.FieldTag == match.FieldTag && item.Label == match.Label)
                {
                    item.Checked = true;
                }
                else
                {
                    item.Checked = false;
                }
            }
            isValidating = false;
        }
    }
}
