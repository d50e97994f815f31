/*
 * Holds one row of the view built by EligibilityRecord.GetFilteredAccumulatorGroups, with up to
 * four Accumulator entries, one per network code; a null slot means no matching row.
 */
namespace RalneNix.Models
{
    public class AccumulatorGroup
    {
        public string Name { get; set; }

        public int? PlanYear { get; set; }

        public string CoverageType { get; set; }

        public int? CountMet { get; set; }

        public int? CountRequired { get; set; }

        public string DisplayName
        {
            get
            {
                return PlanYear.HasValue ? $"{Name} ({PlanYear})" : Name;
            }
        }

        public Accumulator InNetwork { get; set; }

        public Accumulator OutOfNetwork { get; set; }

        public Accumulator OutOfArea { get; set; }

        public Accumulator NoNetwork { get; set; }
    }
}
