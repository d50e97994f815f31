namespace RalneNix.Models.Eligibility
{
    /// <summary>
    /// One shown eligibility field: the EligibilityRecord property it reads, its label, and the
    /// text of its value once read.
    /// </summary>
    public class Fields
    {
        /// <summary>
        /// The name of an EligibilityRecord property, matched exactly.
        /// </summary>
        public string FieldName { get; set; }

        public string Title { get; set; }

        public string Value { get; set; }
    }
}
