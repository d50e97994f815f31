/*
 * Holds the display state for one transaction summary in a message thread: sender, send date, data
 * items, status and secure-message text. Each setter raises a change notice only when the value
 * differs. Data and StatusMessage also notify their derived properties, VisibleData and
 * HasStatusMessage, so bindings to those refresh with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneNix.Models.Messaging;

namespace RalneNix.AppShell.ViewModels.Messaging
{
	public class ThreadTransactionSummaryViewModel : BaseViewModel
	{
		private string _from;

		private DateTime _dateSent;

		private List<MessageTransactionDataItem> _data;

		private string _statusMessage;

		private bool _isNotLastItem;

		private string _secureMessageText;

		private bool _isSecureMessage;

		public string From
		{
			get => _from;
			set
			{
				if (string.Equals(_from, value, StringComparison.Ordinal))
				{
					return;
				}
				_from = value;
				OnPropertyChanged(nameof(From));
			}
		}

		public DateTime DateSent
		{
			get
			{
				return _dateSent;
			}
			set
			{
				if (DateTime.Equals(_dateSent, value))
				{
					return;
				}
				_dateSent = value;
				OnPropertyChanged(nameof(DateSent));
			}
		}

		public List<MessageTransactionDataItem> Data
		{
			get
			{
				return _data;
			}
			set
			{
				if (Equals(_data, value))
				{
					return;
				}
				_data = value;
				// VisibleData has no setter of its own, so it is announced here whenever Data is
				// replaced.
				OnPropertyChanged(nameof(VisibleData));
				OnPropertyChanged(nameof(Data));
			}
		}

		/// <summary>
		/// Builds a new list on each read, keeping only the items with Visible set.
		/// </summary>
		public List<MessageTransactionDataItem> VisibleData => Data.Where((x) => x.Visible).ToList();

		public string StatusMessage
		{
			get
			{
				return _statusMessage;
			}
			set
			{
				if (string.Equals(_statusMessage, value, StringComparison.Ordinal))
				{
					return;
				}
				_statusMessage = value;
				OnPropertyChanged(nameof(HasStatusMessage));
				OnPropertyChanged(nameof(StatusMessage));
			}
		}

		public bool IsNotLastItem
		{
			get
			{
				return _isNotLastItem;
			}
			set
			{
				if (_isNotLastItem == value)
				{
					return;
				}
				_isNotLastItem = value;
				OnPropertyChanged(nameof(IsNotLastItem));
			}
		}

		public bool HasStatusMessage
		{
			get
			{
				// A null or empty status counts as no status.
				return string.IsNullOrEmpty(StatusMessage) == false;
			}
		}

		public string SecureMessageText
		{
			get
			{
				return _secureMessageText;
			}
			set
			{
				if (string.Equals(_secureMessageText, value, StringComparison.Ordinal))
				{
					return;
				}
				_secureMessageText = value;
				OnPropertyChanged(nameof(SecureMessageText));
			}
		}

		public bool IsSecureMessage
		{
			get
			{
				return _isSecureMessage;
			}
			set
			{
				if (_isSecureMessage == value)
				{
					return;
				}
				_isSecureMessage = value;
				OnPropertyChanged(nameof(IsSecureMessage));
			}
		}

		public ThreadTransactionSummaryViewModel()
		{
			// Set through the property, so the change from the default false raises a notice; the
			// item's creator can clear it for the last entry.
			IsNotLastItem = true;
			
		}
	}
}
