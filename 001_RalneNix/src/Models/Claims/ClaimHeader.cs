using System;
using System.Collections.Generic;

namespace RalneNix.Models.Claims
{
    /// <summary>
    /// One claim as the claim search returns it: patient, provider, dates, amounts and service
    /// lines. The claim screens pass it between pages as JSON.
    /// </summary>
    public class ClaimHeader
    {
        public string ClaimNum { get; set; }

        /// <summary>
        /// The patient's identifier, as the balances page takes it.
        /// </summary>
        public string IndPatientID { get; set; }

        public string PTName { get; set; }

        public string ProvName { get; set; }

        public string SystemClaimStatusDesc { get; set; }

        /// <summary>
        /// Last date of service.
        /// </summary>
        public DateTime? DOSEnd { get; set; }

        public DateTime? ClaimReceivedDate { get; set; }

        /// <summary>
        /// Date the payor paid the claim.
        /// </summary>
        public DateTime? PayorPDDT { get; set; }

        /// <summary>
        /// What the member owes.
        /// </summary>
        public decimal? EERespOn { get; set; }

        public decimal? TotalChg { get; set; }

        public decimal? AllwChg { get; set; }

        public decimal? CoPay { get; set; }

        public decimal? Ded { get; set; }

        public decimal? PayorPaid { get; set; }

        public List<ClaimLine> Lines { get; set; }

        /// <summary>
        /// A new dictionary on each read; it names the claim by number only.
        /// </summary>
        public IDictionary<string, string> AnalyticsProperties
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { nameof(ClaimNum), ClaimNum }
                };
            }
        }
    }
}
