/*
 * Enumerations for messaging threads, their transactions, folders and item kinds; several are
 * backed by short instead of int.
 */
namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// The recipient, sender and thread contact enums all use User = 0 and Team = 1.
    /// </summary>
    public enum MessageTransactionRecipientType : int
    {
        User = 0,
        Team = 1
    }

    public enum MessageTransactionSenderType : int
    {
        User = 0,
        Team = 1
    }

    public enum MessageTransactionStatus : int
    {
        Approved = 0,
        Rejected = 1,
        Cancelled = 2,
        Save = 3,
        Reassigned = 4
    }

    #region Thread
    /// <summary>
    /// Two closed states record whether a thread closed on time or overdue. Open is 1, not the
    /// default 0.
    /// </summary>
    public enum ThreadStatus
    {
        ClosedOnTime = 0,
        Open = 1,
        Cancelled = 2,
        ClosedOverdue = 3
    }

    /// <summary>
    /// Numbering starts at 1, so a default ThreadOrigin of 0 matches no named origin.
    /// </summary>
    public enum ThreadOrigin : short
    {
        System = 1,
        API = 2,
        TextMsg = 3,
        Jabber = 4,
        Mobile = 5,
    }
    #endregion

    /// <summary>
    /// Values are implicit, running from Inbox = 0 to Sent = 3 in declaration order.
    /// </summary>
    public enum FolderTypeV3 : short
    {
        Inbox,
        Archive,
        Draft,
        Sent
    }

    public enum MessageTypeV3 : short
    {
        Messaging = 0
    }

    public enum ThreadItemType
    {
        Transaction,
        SecureMessage,
        Note,
        Event,
        ThreadItemGroup,
        Attachment
    }

    public enum ThreadContactType
    {
        User = 0,
        Team = 1,
    }
}
