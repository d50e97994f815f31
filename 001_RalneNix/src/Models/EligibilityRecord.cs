/*
 * Models one member's eligibility as read from JSON, with their coverages and benefit
 * accumulators, and turns those lists into view data. Accumulators feed
 * GetFilteredAccumulatorGroups, GapsInCare, GetAccumulatorCoverageType and ShowYearDropDown;
 * GetFamilyRecord wraps the same list in a record flagged IsFamily, which switches the grouping
 * from individual to family rows. Coverages are grouped by name into CoverageModelGrouping lists.
 * Derived properties are rebuilt on each read, so callers get fresh lists that do not track later
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneNix.Converters;
using RalneNix.Properties;
using Newtonsoft.Json;

namespace RalneNix.Models
{
    public class EligibilityRecord
    {
        public Guid EligId { get; set; }

        public string FullName { get; set; }

        public string FullerName { get; set; }

        /// <summary>
        /// Prefers FullerName and falls back to FullName when it is null, empty or whitespace; a
        /// record from GetFamilyRecord has only FullerName set.
        /// </summary>
        public string MobileDisplayName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(FullerName))
                    return FullName;

                return FullerName;
            }
        }

        public string Relation { get; set; }

        public string MemberID { get; set; }

        public string AltMemberID { get; set; }

        public string SSN { get; set; }

        [JsonConverter(typeof(IgnoreTimezoneJsonConverter))]
        public DateTime? DOB { get; set; }

        public string GNDR { get; set; }

        public string GroupName { get; set; }

        public string GroupNum { get; set; }

        public string BnftPlan { get; set; }

        [JsonConverter(typeof(IgnoreTimezoneJsonConverter))]
        public DateTime? OrigEffDte { get; set; }

        public Guid? DependentEligId { get; set; }

        public bool IsDependent { get; set; }

        public bool IsCurrentUser { get; set; }

        public bool IsAuthorizedToView { get; set; }

        public bool IsFamily { get; set; }

        public string PCPPhone { get; set; }

        public string PCPLocation { get; set; }

        public string PCPName { get; set; }

        public string DisabilityFlag { get; set; }

        public string FirstName { get; set; }

        public string LangCodeSpoken { get; set; }

        public string LangCodeWritten { get; set; }

        public string LastName { get; set; }

        public string MaritalStatus { get; set; }

        public string Address { get; set; }

        public string Addr2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        /// <summary>
        /// Same layout as the contact address: Addr2 only when not blank, then a blank line before
        /// the city line; kept out of JSON.
        /// </summary>
        [JsonIgnore]
        public String FullAddress {
            get {
                String fullAddress = Address + "\r\n";

                if (!string.IsNullOrWhiteSpace(Addr2))
                    fullAddress += Addr2 + "\r\n";

                fullAddress += "\r\n" + City + ", " +
                        State + " " + Zip;
                return fullAddress;
            }
        }
        [JsonConverter(typeof(IgnoreTimezoneJsonConverter))]
        public DateTime? ToDt { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Built fresh on each read; ids use the "B" format, braces around the hyphenated digits,
        /// and DependentEligId is added only when present.
        /// </summary>
        public IDictionary<string, string> AnalyticsProperties {
            get {
                IDictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("EligId", EligId.ToString("B"));
                if (DependentEligId.HasValue)
                    properties.Add("DependentEligId", DependentEligId.Value.ToString("B"));

                return properties;
            }
        }

        public List<Coverage> Coverages { get; set; }

        public List<CoverageModelGrouping> CoverageModelGroups {
            get {
                return GetCoverageModelGroupings();
            }
        }

        public List<Accumulator> Accumulators { get; set; }

        /// <summary>
        /// Empty or null filters mean "any"; planYear Accumulator.AllPlanYear means
        /// all years. The "GC" type is kept out here and shown through GapsInCare instead.
        /// </summary>
        public List<AccumulatorGroup> GetFilteredAccumulatorGroups(string coverageType, string specificType, string networkType, int planYear = Accumulator.AllPlanYear) {
            if (Accumulators == null || Accumulators.Count == 0)
                return new List<AccumulatorGroup>();

            if (specificType == GapInCare.GapsInCareSpecificType)
                return new List<AccumulatorGroup>();

            // Sorting by DateRange and then ModDateTime, both descending, before grouping matters:
            // grouping keeps that order inside each group, so each FirstOrDefault below picks the
            // newest row per network code. DateRange sorts as a string. The key includes both
            // counts, so one name with different counts forms separate groups.
            return (from x in Accumulators
                   where x.SpecificType != GapInCare.GapsInCareSpecificType && (planYear == Accumulator.AllPlanYear || planYear == x.PlanYear) &&
                         (string.IsNullOrEmpty(coverageType) || x.CoverageType == coverageType) &&
                         (string.IsNullOrEmpty(specificType) || x.SpecificType == specificType) &&
                         (string.IsNullOrEmpty(networkType) || x.InNetworkDisplay == networkType)
                   orderby x.DateRange descending, x.ModDateTime descending
                   group x by new { PlanYear = x.PlanYear, DisplayName = x.DisplayName, CoverageType = x.CoverageType, CountMet = x.CountMet, CountRequired = x.CountRequired } into accumulatorsByYear
                   select new AccumulatorGroup {
                       // A row fills a slot only when IndividualAccum is set and differs from
                       // IsFamily: individual rows (true) for a normal record, family rows (false)
                       // for one from GetFamilyRecord; rows with null IndividualAccum never
                       // appear. Groups with all four slots empty are dropped, the rest ordered by
                       // plan year descending, then name. networkType is matched against the
                       // localized InNetworkDisplay text, not the code.
                       Name = accumulatorsByYear.Key.DisplayName,
                       PlanYear = accumulatorsByYear.Key.PlanYear,
                       CoverageType = accumulatorsByYear.Key.CoverageType,
                       InNetwork = accumulatorsByYear.FirstOrDefault(y => y.IndividualAccum.HasValue && y.IndividualAccum.Value != IsFamily && y.InNetwork == Accumulator.IN_NETWORK_CODE),
                       OutOfNetwork = accumulatorsByYear.FirstOrDefault(y => y.IndividualAccum.HasValue && y.IndividualAccum.Value != IsFamily && y.InNetwork == Accumulator.OUT_OF_NETWORK_CODE),
                       OutOfArea = accumulatorsByYear.FirstOrDefault(y => y.IndividualAccum.HasValue && y.IndividualAccum.Value != IsFamily && y.InNetwork == Accumulator.OUT_OF_AREA_CODE),
                       NoNetwork = accumulatorsByYear.FirstOrDefault(y => y.IndividualAccum.HasValue && y.IndividualAccum.Value != IsFamily && y.InNetwork == Accumulator.NO_NETWORK_CODE),
                       CountMet = accumulatorsByYear.Key.CountMet,
                       CountRequired = accumulatorsByYear.Key.CountRequired
                   } into accumulatorGroup
                   where accumulatorGroup.InNetwork != null || accumulatorGroup.OutOfNetwork != null || accumulatorGroup.OutOfArea != null || accumulatorGroup.NoNetwork != null
                   orderby accumulatorGroup.PlanYear descending, accumulatorGroup.Name
                   select accumulatorGroup).ToList();
        }

        public List<GapInCare> GapsInCare {
            get {
                if (Accumulators == null || Accumulators.Count == 0)
                    return new List<GapInCare>();

                // Copies each gaps-in-care row into a GapInCare, using the accumulator name as
                // title, Accum_Desc as description and ClaimSystemCode as status code.
                return (from x in Accumulators
                        where x.SpecificType == GapInCare.GapsInCareSpecificType
                        select new GapInCare {
                            Title = x.Name,
                            Description = x.AccumDesc,
                            StatusCode = x.ClaimSystemCode
                        }).ToList();
            }
        }

        public List<string> GetAccumulatorCoverageType()
        {
            List<string> groupNames = new List<string>();

            // With no accumulators the list defaults to Medical alone; if every accumulator is
            // count-based, though, the result is empty.
            if (Accumulators == null || Accumulators.Count == 0)
                return new List<string> { "Medical" };

            // Count-based rows, CountMet or CountRequired above zero, are left out; null counts
            // compare false and are kept. Distinct here is case-sensitive.
            List<string> coverageTypes = (from x in Accumulators
                                          where !(x.CountMet > 0 || x.CountRequired > 0)
                                          select x.CoverageType).Distinct().ToList();

            // Medical, Dental and Vision go first in that order with fixed casing, and every case
            // variant of each is removed; remaining types follow in first-seen order, e.g. vision,
            // Medical, Rx, MEDICAL gives Medical, Vision, Rx.
            if (coverageTypes.Contains("Medical", StringComparer.OrdinalIgnoreCase))
            {
                groupNames.Add("Medical");
                coverageTypes.RemoveAll(c => string.Equals(c, "Medical", StringComparison.OrdinalIgnoreCase));
            }
            if (coverageTypes.Contains("dental", StringComparer.OrdinalIgnoreCase))
            {
                groupNames.Add("Dental");
                coverageTypes.RemoveAll(c => string.Equals(c, "Dental", StringComparison.OrdinalIgnoreCase));
            }
            if (coverageTypes.Contains("Vision", StringComparer.OrdinalIgnoreCase))
            {
                groupNames.Add("Vision");
                coverageTypes.RemoveAll(c => string.Equals(c, "Vision", StringComparison.OrdinalIgnoreCase));
            }
            groupNames.AddRange(coverageTypes);
            return groupNames;
        }

        public bool ShowYearDropDown()
        {
            if (Accumulators == null || Accumulators.Count == 0)
                return false;

            // A null PlanYear counts as its own value, so rows with one year plus rows with no
            // year still show the dropdown.
            if ((from x in Accumulators select x.PlanYear).Distinct().Count() <= 1)
                return false;

            return true;
        }

        public EligibilityRecord GetFamilyRecord(string displayName)
        {
            // The new record shares this record's Accumulators list rather than copying it, and
            // IsFamily makes GetFilteredAccumulatorGroups select family rows; Coverages stays
            // null, so its coverage groups are empty.
            return new EligibilityRecord
            {
                FullerName = displayName,
                Accumulators = Accumulators,
                IsAuthorizedToView = true,
                IsFamily = true
            };
        }

        public bool HasFamilyAccumulators
        {
            // True when any row is explicitly marked non-individual; a null IndividualAccum does
            // not count.
            get { return Accumulators != null && (Accumulators.Any(x => x.IndividualAccum.HasValue && (x.IndividualAccum == false))); }
        }

        public List<CoverageModelGrouping> GetCoverageModelGroupings()
        {
            List<CoverageModelGrouping> groupings = new List<CoverageModelGrouping>();
            if (Coverages == null || Coverages.Count == 0)
                return groupings;

            foreach (var coverage in Coverages)
            {
                // Finds an existing group by exact name with a linear search, so coverages sharing
                // a name end up in one group in their original order.
                CoverageModelGrouping grouping = groupings.FirstOrDefault(x => x.CoverageGroupName == coverage.CoverageName);
                if (grouping == null)
                {
                    grouping = new CoverageModelGrouping(coverage.CoverageName);
                    groupings.Add(grouping);
                }
                grouping.Add(coverage);
            }

            // Sorted with culture-sensitive string.Compare; a null name sorts before any other.
            groupings.Sort((g1, g2) => string.Compare(g1.CoverageGroupName, g2.CoverageGroupName));

            return groupings;
        }
    }

    public class Coverage
    {
        public string CoverageName { get; set; }
        public string CovPlan { get; set; }

        [JsonConverter(typeof(IgnoreTimezoneJsonConverter))]
        public DateTime? EffectiveDate { get; set; }

        [JsonConverter(typeof(IgnoreTimezoneJsonConverter))]
        public DateTime? TermDate { get; set; }
        public string Status { get; set; }
        public string CovClass { get; set; }
    }

    /// <summary>
    /// A list of coverages that all share CoverageGroupName.
    /// </summary>
    public class CoverageModelGrouping : List<Coverage>
    {
        public string CoverageGroupName { get; set; }
        public CoverageModelGrouping(string coverageGroupName)
        {
            CoverageGroupName = coverageGroupName;
        }
    }
}
