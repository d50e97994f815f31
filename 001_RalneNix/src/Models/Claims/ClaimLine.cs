using System.Collections.Generic;

namespace RalneNix.Models.Claims
{
    /// <summary>
    /// One service line of a claim, with the remark codes the payor added to it.
    /// </summary>
    public class ClaimLine
    {
        public string ServiceTypeDesc { get; set; }

        public decimal? Charges { get; set; }

        /// <summary>
        /// Procedure (CPT) description and code.
        /// </summary>
        public string CPTDesc { get; set; }

        public string CPTSVC { get; set; }

        public List<RemarkCode> RemarkCodes { get; set; }
    }
}
