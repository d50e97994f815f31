namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// The user or team that added an item to a thread.
    /// </summary>
    public class ThreadContact
    {
        public string ContactName { get; set; }
    }
}
