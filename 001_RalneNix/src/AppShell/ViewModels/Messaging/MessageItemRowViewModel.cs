/*
 * Holds the display values of one message row for binding. Each setter compares the stored value
 * with the new one and calls OnPropertyChanged only when they differ, so assigning the same value
 * again raises no notice.
 */
using System;

namespace RalneNix.AppShell.ViewModels.Messaging
{
    public class MessageItemRowViewModel : BaseViewModel
    {
        private string _subject;

        public string Subject
        {
            get => _subject;
            set
            {
                // Ordinal comparison is case-sensitive, so "Hello" to "hello" raises a notice, and
                // so does null to "", because an empty string does not equal null.
                if (string.Equals(_subject, value, StringComparison.Ordinal)) return;

                _subject = value;
                OnPropertyChanged(nameof(Subject));
            }
        }

        private DateTime _dateSent;

        public DateTime DateSent
        {
            get => _dateSent;
            set
            {
                // DateTime is a value type here, so there is no null case, and a change in ticks
                // is enough to raise the notice.
                if (DateTime.Equals(_dateSent, value)) return;

                _dateSent = value;
                OnPropertyChanged(nameof(DateSent));
            }
        }

        private string _status;

        public string Status
        {
            get => _status;
            set
            {
                if (string.Equals(_status, value, StringComparison.Ordinal)) return;

                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        private Guid? _messageId;

        public Guid? MessageId
        {
            get => _messageId;
            set
            {
                // object.Equals on two boxed nullable Guids: two nulls are
                // equal, and null against a value is a change.
                if (Equals(_messageId, value)) return;

                _messageId = value;
                OnPropertyChanged(nameof(MessageId));
            }
        }

        private Guid? _transactionId;

        public Guid? TransactionId
        {
            get => _transactionId;
            set
            {
                if (Equals(_transactionId, value)) return;

                _transactionId = value;
                OnPropertyChanged(nameof(TransactionId));
            }
        }

        private int _trackingId;

        public int TrackingId
        {
            get => _trackingId;
            set
            {
                // The int is boxed and compared by value; the field starts at 0, so assigning 0
                // before any other value raises nothing.
                if (Equals(_trackingId, value)) return;

                _trackingId = value;
                OnPropertyChanged(nameof(TrackingId));
            }
        }

        private Models.Messaging.ThreadStatus? _threadStatus;

        public Models.Messaging.ThreadStatus? ThreadStatus
        {
            get => _threadStatus;
            set
            {
                // Equals compares two nullable values, so moving from null
                // to any status raises the notice.
                if (Equals(_threadStatus, value)) return;

                _threadStatus = value;
                OnPropertyChanged(nameof(ThreadStatus));
            }
        }

        private Guid? _notificationId;

        public Guid? NotificationId
        {
            get => _notificationId;
            set
            {
                // Like the other nullable ids, the first assignment of null leaves the field null
                // and raises no notice, since it already starts null.
                if (Equals(_notificationId, value)) return;

                _notificationId = value;
                OnPropertyChanged(nameof(NotificationId));
            }
        }

        private DateTime? _dateRead;

        public DateTime? DateRead
        {
            get => _dateRead;
            set
            {
                // object.Equals on boxed nullable DateTimes; a change in ticks alone
                // counts, while DateTimeKind is ignored in the comparison.
                if (Equals(_dateRead, value)) return;

                _dateRead = value;
                OnPropertyChanged(nameof(DateRead));
            }
        }

        private bool _isUnRead;

        public bool IsUnRead
        {
            get => _isUnRead;
            set
            {
                // The field starts false, so a first assignment of false raises no notice, and
                // only a switch to true is reported.
                if (Equals(_isUnRead, value)) return;

                _isUnRead = value;
                OnPropertyChanged(nameof(IsUnRead));
            }
        }
    }
}
