/*
 * Holds message counts per folder; the unviewed inbox count may be absent.
 */
namespace RalneNix.Models.Messaging
{
    public class FolderCounts
    {
        public int Inbox { get; set; }

        public int? InboxUnviewed { get; set; }

        public int Draft { get; set; }
    }
}
