/*
 * Pairs a process name with its identifier as one row.
 */
namespace RalneNix.Models.Messaging
{
    public class ExrItemRow
    {
        public string ProcessName { get; set; }
        public string ProcessId { get; set; }
    }
}
