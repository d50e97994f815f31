/*
 * Models one benefit accumulator row read from JSON, an amount or count toward a plan limit, and
 * derives display values from it: a label, progress ratios for amounts and counts, and a localized
 * network name. EligibilityRecord filters and groups these rows, and turns gaps-in-care rows into
 * GapInCare items.
 */
using System;
using RalneNix.Properties;
using Newtonsoft.Json;

namespace RalneNix.Models
{
    public class Accumulator
    {
        /// <summary>
        /// Sentinel passed as planYear to EligibilityRecord.GetFilteredAccumulatorGroups to mean
        /// every plan year instead of one.
        /// </summary>
        public const int AllPlanYear = int.MinValue;
        public const string OUT_OF_NETWORK_CODE = "0";
        public const string IN_NETWORK_CODE = "1";
        public const string OUT_OF_AREA_CODE = "2";
        public const string NO_NETWORK_CODE = "3";

        /// <summary>
        /// Read once from the local clock when the type is first used, so both values stay fixed
        /// for the rest of the process.
        /// </summary>
        public static readonly int CurrentPlanYear = DateTime.Now.Year;
        public static readonly int PriorPlanYear = DateTime.Now.Year - 1;

        public Guid AccumulatorID { get; set; }

        public string Name { get; set; }

        public string DisplayName
        {
            get
            {
                return $"{Name} - {SpecificType}";
            }
        }

        public string CoverageType { get; set; }

        public string SpecificType { get; set; }

        public decimal? CurrentAmount { get; set; }
        public decimal? MaximumAmount { get; set; }
        public decimal ProgressBarDisplay
        {
            get
            {
                decimal dCurrentAmount = CurrentAmount ?? decimal.Zero;
                // A null or zero maximum becomes one so the division cannot fail, and the ratio is
                // then the raw amount: 250 of 1000 gives 0.25, 250 with no maximum gives 250.
                // Negatives are raised to zero, but amounts over the maximum give values above
                // one.
                decimal dMaxAmount = MaximumAmount == null || MaximumAmount == decimal.Zero ? decimal.One : (decimal)MaximumAmount;
                return Math.Max(decimal.Zero, dCurrentAmount / dMaxAmount);
            }
        }

        public decimal ProgressBarLimitsDisplay
        {
            get
            {
                decimal dCurrentAmount = CountMet ?? decimal.Zero;
                // Same rule for counts: 2 met of 5 required gives 0.4.
                decimal dMaxAmount = CountRequired == null || CountRequired == 0 ? decimal.One : CountRequired ?? decimal.One;
                return Math.Max(decimal.Zero, dCurrentAmount / dMaxAmount);
            }
        }
        public string InNetwork { get; set; }

        public string InNetworkDisplay
        {
            get
            {
                // Unknown or null codes fall through to the no-network text, so every row gets a
                // label.
                switch (InNetwork)
                {
                    case OUT_OF_NETWORK_CODE:
                        return HxResources.EligibilityOutOfNetwork;

                    case IN_NETWORK_CODE:
                        return HxResources.EligibilityInNetwork;

                    case OUT_OF_AREA_CODE:
                        return HxResources.EligibilityOutOfArea;

                    case NO_NETWORK_CODE:
                    default:
                        return HxResources.EligibilityNoNetwork;
                }
            }
        }

        public bool? IndividualAccum { get; set; }

        public DateTime? ModDateTime { get; set; }

        public string DateRange { get; set; }

        public int? CountMet { get; set; }

        public int? CountRequired { get; set; }

        public int? PlanYear { get; set; }

        [JsonProperty("Accum_Desc")]
        public string AccumDesc { get; set; }

        public string ClaimSystemCode { get; set; }
    }
}
