namespace RalneNix.Models.Flex
{
    /// <summary>
    /// Finds the flex accounts of one member.
    /// </summary>
    public class FlexSearchRequest
    {
        /// <summary>
        /// The member identifier the flex service's MEMBER_IDENTIFIER setting picks.
        /// </summary>
        public string PatientId { get; set; }
    }
}
