using System;
using System.Collections.Generic;

namespace RalneNix.Models.Flex
{
    /// <summary>
    /// A flexible spending account for one plan year: the member it belongs to, the plan period,
    /// the amounts so far and its transactions. The flex screens pass it between pages as JSON.
    /// </summary>
    public class FlexAccount
    {
        public Guid FlexAccountID { get; set; }

        public string FlexTypeDesc { get; set; }

        public int? PlanYear { get; set; }

        public DateTime? PlanPeriodBeginDate { get; set; }

        public DateTime? PlanPeriodEndDate { get; set; }

        /// <summary>
        /// The amount elected for the plan year.
        /// </summary>
        public decimal? MaxContributionAmount { get; set; }

        public decimal? YTDContributionAmt { get; set; }

        public decimal? YTDPayment { get; set; }

        public decimal? BalanceRemaining { get; set; }

        public string SSN { get; set; }

        public string AltMemberID { get; set; }

        public string MemberID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public IList<FlexTransaction> Transactions { get; set; }

        /// <summary>
        /// A new dictionary on each read. "B" formats the ID as braced hex, like {xxxxxxxx-...}.
        /// </summary>
        public IDictionary<string, string> AnalyticsProperties
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { nameof(FlexAccountID), FlexAccountID.ToString("B") }
                };
            }
        }
    }
}
