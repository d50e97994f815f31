namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// One field value of a transaction. Name is the field's tag; the auto-responder's text comes
    /// with the name "AUTORESPONDERTEXT".
    /// </summary>
    public class MessageTransactionDataItem
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }

        public bool Visible { get; set; }
    }
}
