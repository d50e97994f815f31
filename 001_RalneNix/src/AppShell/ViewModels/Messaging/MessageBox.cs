/*
 * Names two message folders, Inbox and Sent, as enum values 0 and 1.
 */
namespace RalneNix.AppShell.ViewModels.Messaging
{
    public enum MessageBox
    {
        Inbox,
        Sent
    }
}
