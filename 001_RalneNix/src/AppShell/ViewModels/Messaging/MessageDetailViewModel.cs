/*
 * Holds the bindable state of one message thread: its subject and status, the reply draft,
 * identifiers, dates and the lists of thread items and transaction summaries. Every setter returns
 * early when the new value equals the current one, so change notifications fire only on real
 * changes. Changing a list in place raises nothing, because only assigning a new list goes through
 * a setter.
 */
using RalneNix.Models.Messaging;
using RalneNix.AppShell.ViewModels;
using System;
using System.Collections.Generic;

namespace RalneNix.AppShell.ViewModels.Messaging
{
	public class MessageDetailViewModel : BaseViewModel
	{
		private IList<ThreadTransactionSummaryViewModel> _transactionSummaries;
		private string _subject;
		private string _status;
		private string _replyText;
		private bool _allowReply;
		private bool _isReplying;
		private IList<MessageThreadItem> _secureMessageSummaries;
		private int _trackingID;
		private Guid? _messageID;
		private Guid? _transactionID;
		private ThreadStatus? _threadStatus;
		private Guid? _notificationId;
		private DateTime _dateSent;
		private DateTime? _dateRead;

		public IList<ThreadTransactionSummaryViewModel> TransactionSummaries
		{
			get { return _transactionSummaries; }
			set
			{
				if (Equals(_transactionSummaries, value))
					return;

				_transactionSummaries = value;

				OnPropertyChanged();
			}
		}

		public string Subject
		{
			get { return _subject; }
			set
			{
				// The comparison is ordinal, so a change in case alone still counts as a change
				// and raises a notification.
				if (string.Equals(_subject, value, StringComparison.Ordinal))
					return;

				_subject = value;

				OnPropertyChanged();
			}
		}

		public string Status
		{
			get { return _status; }
			set
			{
				if (string.Equals(_status, value, StringComparison.Ordinal))
					return;

				_status = value;

				OnPropertyChanged();
			}
		}

		public string ReplyText
		{
			get { return _replyText; }
			set
			{
				if (string.Equals(_replyText, value, StringComparison.Ordinal))
					return;

				_replyText = value;

				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Only stores the flag; nothing in this class reads it or ties it to IsReplying.
		/// </summary>
		public bool AllowReply
		{
			get { return _allowReply; }
			set
			{
				if (_allowReply == value)
					return;

				_allowReply = value;

				OnPropertyChanged();
			}
		}

		public bool IsReplying
		{
			get { return _isReplying; }
			set
			{
				if (_isReplying == value)
					return;

				_isReplying = value;

				// IsNotReplying is computed and has no setter of its own, so its notification has
				// to be raised here for bindings to refresh.
				OnPropertyChanged(nameof(IsNotReplying));

				OnPropertyChanged();
			}
		}

		public bool IsNotReplying => IsReplying == false;

		public IList<MessageThreadItem> SecureMessageSummaries
		{
			get { return _secureMessageSummaries; }
			set
			{
				if (Equals(_secureMessageSummaries, value))
					return;

				_secureMessageSummaries = value;

				OnPropertyChanged();
			}
		}

		public int TrackingID
		{
			get { return _trackingID; }
			set
			{
				if (_trackingID == value)
					return;

				_trackingID = value;

				OnPropertyChanged();
			}
		}

		/// <summary>
		/// For the nullable Guid and date properties, Equals compares by value, so null to null or
		/// equal Guids raise nothing.
		/// </summary>
		public Guid? MessageID
		{
			get { return _messageID; }
			set
			{
				if (Equals(_messageID, value))
					return;

				_messageID = value;

				OnPropertyChanged();
			}
		}

		public Guid? TransactionID
		{
			get { return _transactionID; }
			set
			{
				if (Equals(_transactionID, value))
					return;

				_transactionID = value;

				OnPropertyChanged();
			}
		}

		public ThreadStatus? ThreadStatus
		{
			get { return _threadStatus; }
			set
			{
				if (Equals(_threadStatus, value))
					return;

				_threadStatus = value;

				OnPropertyChanged();
			}
		}

		public Guid? NotificationID
		{
			get { return _notificationId; }
			set
			{
				if (Equals(_notificationId, value))
					return;

				_notificationId = value;

				OnPropertyChanged();
			}
		}

		public DateTime DateSent
		{
			get { return _dateSent; }
			set
			{
				if (Equals(_dateSent, value))
					return;

				_dateSent = value;

				OnPropertyChanged();
			}
		}

		public DateTime? DateRead
		{
			get { return _dateRead; }
			set
			{
				if (Equals(_dateRead, value))
					return;

				_dateRead = value;

				OnPropertyChanged();
			}
		}
	}
}
