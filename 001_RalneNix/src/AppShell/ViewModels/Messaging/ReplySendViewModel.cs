/*
 * Loads a reply form for a message thread, gathers the user's entries and sends them as a reply.
 * ApplyQueryAttributes decodes the ids from the navigation query. InitForm uses serviceId and
 * objectId to fetch the Form, then tags each drop-down option with its field tag. ReplyCommand
 * validates the form, builds a field-tag-to-value map and sends it with all four ids; on success
 * it navigates back, otherwise it shows an alert. The view calls AssignPickerValue and
 * ValidateRadioButton to write the user's choices into the Form items, so ApplyQueryAttributes
 * must run before InitForm, and InitForm before any send.
 */
using RalneNix.Api;
using RalneNix.Models.Messaging;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using RalneNix.Pages;
using RalneNix.Properties;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using XF.Material.Forms.UI.Dialogs;
using RalneNix.AppShell.Navigation;
namespace RalneNix.AppShell.ViewModels.Messaging
{
	/// <summary>
	/// Shell navigation sets qpReplySendParam from the "replysend" query key, but
	/// ApplyQueryAttributes reads that same key itself and sets the ids; the page's load then runs
	/// InitForm.
	/// </summary>
	[QueryProperty(nameof(qpReplySendParam), Routes.ReplySendParam)]
	public class ReplySendViewModel : BaseViewModel, IQueryAttributable
	{
		private string _qpReplySendParam;

		/// <summary>
		/// Resolved from DependencyService in the constructor; the other two services are passed
		/// in.
		/// </summary>
		private readonly IShellNavigationService navigationService;
		private MessagingApiManager messagingApiManager;
		private readonly IPageDialogService alertHelper;

		private Guid _serviceId;

		private int _trackingId;

		private Guid? _transactionId;

		private Guid _objectId;

		private Form _form;

		private ICommand _replyCommand;
		private ICommand _openWebLinkCommand;
		/// <summary>
		/// Re-entry guard, so a call made while ValidateRadioButton is running returns at once.
		/// </summary>
		private bool isValidating = false;

		public string qpReplySendParam
		{
			get => _qpReplySendParam;
			set
			{
				if (string.Equals(_qpReplySendParam, value, StringComparison.Ordinal))
				{
					return;
				}
				_qpReplySendParam = value;
				OnPropertyChanged(nameof(qpReplySendParam));
			}
		}
		public Guid serviceId
		{
			get
			{
				return _serviceId;
			}
			set
			{
				if (_serviceId == value)
				{
					return;
				}
				_serviceId = value;
				OnPropertyChanged(nameof(serviceId));
			}
		}
		public int TrackingID
		{
			get
			{
				return _trackingId;
			}
			set
			{
				if (_trackingId == value)
				{
					return;
				}
				_trackingId = value;
				OnPropertyChanged(nameof(TrackingID));
			}
		}
		public Guid? TransactionID
		{
			get
			{
				return _transactionId;
			}
			set
			{
				if (_transactionId == value)
				{
					return;
				}
				_transactionId = value;
				OnPropertyChanged(nameof(TransactionID));
			}
		}
		public Guid objectId
		{
			get
			{
				return _objectId;
			}
			set
			{
				if (_objectId == value)
				{
					return;
				}
				_objectId = value;
				OnPropertyChanged(nameof(objectId));
			}
		}

		public Form Form
		{
			get
			{
				return _form;
			}
			set
			{
				if (Equals(_form, value))
				{
					return;
				}
				_form = value;				
				OnPropertyChanged(nameof(Form));
			}
		}		
		public ICommand ReplyCommand
		{
			get
			{
				return _replyCommand;
			}
			set
			{
				if (Equals(_replyCommand, value))
				{
					return;
				}
				_replyCommand = value;
				OnPropertyChanged(nameof(ReplyCommand));
			}
		}

		public ICommand OpenWebLinkCommand
		{
			get
			{
				return _openWebLinkCommand;
			}
			set
			{
				if (Equals(_openWebLinkCommand, value))
				{
					return;
				}
				_openWebLinkCommand = value;
				OnPropertyChanged(nameof(OpenWebLinkCommand));
			}
		}

		public ReplySendViewModel(MessagingApiManager messagingApiManager, IPageDialogService alertHelper)
		{
			navigationService = DependencyService.Get<IShellNavigationService>();
			
			ReplyCommand = new Command(async () =>
			{
				
				await SendReplyMessage();

			});
			// The command parameter arrives as object and is cast to string in OpenWebLink.
			OpenWebLinkCommand = new Command(url => OpenWebLink(url));

			this.messagingApiManager = messagingApiManager;
			this.alertHelper = alertHelper;
		}

		/// <summary>
		/// The "replysend" value is URL-escaped JSON of an ExrReply. It is unescaped before
		/// parsing, and a missing key throws. When the JSON parses to null, the ids stay unset.
		/// </summary>
		public void ApplyQueryAttributes(IDictionary<string, string> query)
		{
			
			var escapedReplyJson = query[Routes.ReplySendParam];
			var exrReply = JsonConvert.DeserializeObject<ExrReply>(Uri.UnescapeDataString(escapedReplyJson));
			if (exrReply == null)
			{
				return;
			}

			TrackingID =  exrReply.TrackingID;
			serviceId = exrReply.serviceId;
			objectId = exrReply.objectId;
			TransactionID = exrReply.TransactionID;
		}
		public async Task InitForm()
		{
			await ErrorHandlingPage.ShowLoaderAsync(async () =>
			{
				Form = await messagingApiManager.InitForm(serviceId, objectId);
				// When the API returns null, AddFieldTagToDropDowns returns at once, and the check
				// below alerts and leaves the page.
				AddFieldTagToDropDowns(Form);
			});

			if(Form == null)
			{
				await alertHelper.Alert(HxResources.MessageErrorDialogTitle, HxResources.MessageFormLoadErrorDialogMessage, HxResources.OkText);
				await navigationService.GoBackOrHome();
			}
		}
		private async Task SendReplyMessage()
		{
			Analytics.TrackEvent("Reply.Send.Send");
			// Stays null unless the reply call returns a transaction; null selects the error alert
			// below.
			MessageTransaction transaction = null;
			// An invalid form stops before any API call; ValidateForm has already flagged the
			// failing items.
			if (!ValidateForm())
			{
				return;
			}
			await ErrorHandlingPage.ShowLoaderAsync(async () =>
			{
				MessageData data = new MessageData();
				Dictionary<string, string> fieldValues = new Dictionary<string, string>();
				foreach (FormItem item in Form.Items)
				{
					// The first item per FieldTag with a non-null Value wins; check boxes and
					// radio buttons count only when Checked; link and text items are never sent.
					// For example, with radio items A (unchecked) and B (checked) under tag
					// "Reason", A is skipped and B adds Reason=B.
					if (!fieldValues.ContainsKey(item.FieldTag) && item.Value != null && (item.Type != "FormItemCheckBox" || item.Checked == true) && item.Type != "FormItemLink" && item.Type != "FormItemText" && (item.Type != "FormItemRadioButton" || item.Checked == true))
					{
						fieldValues.Add(item.FieldTag, item.Value);
					}
				}
				data.Data = fieldValues;
				data.ObjectId = objectId;

				transaction = await messagingApiManager.ThreadTransactionReply(serviceId, TrackingID, objectId, TransactionID, data);


			});

			if(transaction != null)
			{
				// The snackbar is not awaited, so navigation back starts while it shows.
				MaterialDialog.Instance.SnackbarAsync(HxResources.MessageSendSuccessMessage, 2750);
				await navigationService.GoBackOrHome();
			} else
			{
				await alertHelper.Alert(HxResources.MessageErrorDialogTitle, HxResources.MessageSendErrorDialogMessage, HxResources.OkText);
			}
			
		}

		public void AssignPickerValue(DropDownItem pickedItem)
		{
			// Picked options carry the FieldTag copied by AddFieldTagToDropDowns, which ties them
			// to their drop-down item.
			var fItem = Form.Items.FirstOrDefault(x => x.FieldTag == pickedItem.FieldTag);
			fItem.Value = pickedItem.Value;
		}
		/// <summary>
		/// A null Form is invalid. A required check box is valid only when checked, and any other
		/// required item needs a non-whitespace Value. IsValid is rewritten on every item each
		/// pass, so earlier flags clear once the input is fixed.
		/// </summary>
		bool ValidateForm()
		{
			bool fIsValid = true;
			if (Form == null)
				return false;
			foreach (var fItem in Form.Items)
			{
				if (fItem.Type == "FormItemCheckBox" && fItem.Required == true)
				{
					fItem.IsValid = fItem.Checked;
					fIsValid = fIsValid && fItem.Checked;
				}
				else if (fItem.Required && string.IsNullOrWhiteSpace(fItem.Value))
				{
					fItem.IsValid = false;
					fIsValid = false;
				} 
				else {
					fItem.IsValid = true;
				}
			}

			return fIsValid;
		}

		/// <summary>
		/// Opens the first http or https address in the link's value; text without one opens
		/// nothing.
		/// </summary>
		void OpenWebLink(object url)
		{
			// A failed match gives an empty string, so the guard below returns.
			var webLink = Regex.Match((string)url, @"http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?")?.ToString();
			if (string.IsNullOrWhiteSpace(webLink))
				return;
			// Not awaited; the browser opens without blocking the command.
			Xamarin.Essentials.Browser.OpenAsync(webLink);
		}

		/// <summary>
		/// Copies each drop-down's FieldTag onto its options, so a picked option alone can find its
		/// field.
		/// </summary>
		void AddFieldTagToDropDowns(Form form)
		{
			if (form == null)
				return;
			foreach (FormItem fItem in form.Items)
			{
				if (fItem.Type != "FormItemDropDown")
					continue;
				foreach (var fDropItem in fItem.Items)
				{
					fDropItem.FieldTag = fItem.FieldTag;
				}
			}
		}

		public void ValidateRadioButton(string value)
		{
			if (isValidating)
				return;
			isValidating = true;
			// The first item in the whole form with this Label is taken as the pick; every item
			// sharing its FieldTag is then unchecked except those with that label. For example,
			// picking "No" among "Yes"/"No" under tag "Q1" checks No and unchecks Yes.
			var checkedItem = Form.Items.FirstOrDefault(item => item.Label == value);
			if (checkedItem == null)
			{
				isValidating = false;
				return;
			}
			foreach (var fItem in Form.Items)
			{
				if (fItem.FieldTag != checkedItem.FieldTag)
					continue;
				if (fItem.FieldTag == checkedItem.FieldTag &&
					fItem.Label == checkedItem.Label) //for a fieldtag matching checked item 
				{
					fItem.Checked = true;
				}
				else
				{
					fItem.Checked = false;
				}
			}

			isValidating = false;
		}
	}
}
