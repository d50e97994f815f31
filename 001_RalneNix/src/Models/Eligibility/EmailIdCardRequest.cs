namespace RalneNix.Models.Eligibility
{
    /// <summary>
    /// Asks for a member's ID card to be sent to an e-mail address.
    /// </summary>
    public class EmailIdCardRequest
    {
        /// <summary>
        /// The member identifier the ID card service's MEMBER_IDENTIFIER setting picks.
        /// </summary>
        public string MemberIdentifier { get; set; }

        public string EmailAddress { get; set; }
    }
}
