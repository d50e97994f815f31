using System;
using System.Collections.Generic;

namespace RalneNix.Models.Flex
{
    /// <summary>
    /// One claim or contribution on a flex account, with the checks that paid it.
    /// </summary>
    public class FlexTransaction
    {
        public string TransactionNumber { get; set; }

        public DateTime? ProcessedDate { get; set; }

        public string FlexRecordTypeDesc { get; set; }

        public decimal? TransactionAmount { get; set; }

        public decimal? IneligibleAmount { get; set; }

        public decimal? TotalAmountPaid { get; set; }

        /// <summary>
        /// Never null, so callers can count it; empty when nothing has been paid by check.
        /// </summary>
        public IList<FlexCheck> Checks { get; set; } = new List<FlexCheck>();
    }
}
