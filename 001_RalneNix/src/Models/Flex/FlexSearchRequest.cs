namespace RalneNix.Models.Flex
{
    /// <summary>
    /// A page of the flex accounts of one member. Start is 1-based.
    /// </summary>
    public class FlexSearchRequest
    {
        public int Start { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// The member identifier the flex service's MEMBER_IDENTIFIER setting picks.
        /// </summary>
        public string PatientId { get; set; }
    }
}
