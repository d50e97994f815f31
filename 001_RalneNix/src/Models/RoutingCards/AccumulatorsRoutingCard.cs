using RalneNix.AppShell;
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    /// <summary>
    /// Home card that routes to benefit balances.
    /// </summary>
    public class AccumulatorsRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.Accumulators;

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.BalancesFullPath);

        /// <summary>
        /// If specificCoverageType does not apply, use the coverage's type name.
        /// </summary>
        public string CoverageType { get; set; }
        /// <summary>
        /// If set, coverageType is ignored.
        /// </summary>
        public string SpecificType { get; set; }
        /// <summary>
        /// The card needs an accumulators service among the mobile services.
        /// </summary>
        public override bool HasRequiredService => HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.Accumulators);

        /// <summary>
        /// Get the first Accumulator Group that matches the criteria.
        /// </summary>
        public AccumulatorGroup TargetGroup
        {
            get
            {
                // Falls back to the first record when none is the current user. An empty list
                // throws.
                var eligibilityRecords = HxContext.Current.UserEligibilityRecords;
                var userRecord = eligibilityRecords.FirstOrDefault(record => record.IsCurrentUser) ?? eligibilityRecords[0];
                var familyMemberName = HxResources.FamilyMemberName;
                // May be null, and then the family lookups are skipped.
                var userFamilyRecord = userRecord.GetFamilyRecord(familyMemberName);

                // The card's requirements simply mean a matching accumulator exists. Also, if a family record exists, its accumulators should take priority.
                // The criteria of the accumulator:
                // Coverage Type?
                // Specific Type?
                // In/Out Network?
                // Plan Year?
                // Family or Individual?
                AccumulatorGroup? userFamilyInNetworkAccumulator = userFamilyRecord?.GetFilteredAccumulatorGroups(CoverageType, SpecificType, HxResources.EligibilityInNetwork, Accumulator.CurrentPlanYear).FirstOrDefault();
                AccumulatorGroup? userInNetworkAccumulator = userRecord.GetFilteredAccumulatorGroups(CoverageType, SpecificType, HxResources.EligibilityInNetwork, Accumulator.CurrentPlanYear).FirstOrDefault();
                AccumulatorGroup? userFamilyOutOfNetworkAccumulator = userFamilyRecord?.GetFilteredAccumulatorGroups(CoverageType, SpecificType, HxResources.EligibilityOutOfNetwork, Accumulator.CurrentPlanYear).FirstOrDefault();
                AccumulatorGroup? userOutOfNetworkAccumulator = userRecord.GetFilteredAccumulatorGroups(CoverageType, SpecificType, HxResources.EligibilityOutOfNetwork, Accumulator.CurrentPlanYear).FirstOrDefault();

                // Priority order is family in-network, user in-network, family out-of-network,
                // then user out-of-network, all for the current plan year. The result is null when
                // nothing matches.
                return userFamilyInNetworkAccumulator ?? userInNetworkAccumulator ?? userFamilyOutOfNetworkAccumulator ?? userOutOfNetworkAccumulator;
            }
        }
    }
}
