using System;

namespace RalneNix.Models.Claims
{
    /// <summary>
    /// A page of one patient's claims with service dates in a range. Start is 1-based.
    /// </summary>
    public class ClaimsSearchRequest
    {
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public int Start { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// The member identifier the claims service's MEMBER_IDENTIFIER setting picks.
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// Name of the claim field to sort on, e.g. "DOSStart".
        /// </summary>
        public string SortField { get; set; }

        public ClaimsSortDirection SortDirection { get; set; }
    }
}
