namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// One choice of a drop-down field. FieldTag is copied from the field after loading, so a
    /// picked choice names the field it belongs to.
    /// </summary>
    public class DropDownItem
    {
        public string Text { get; set; }

        public string Value { get; set; }

        public string FieldTag { get; set; }
    }
}
