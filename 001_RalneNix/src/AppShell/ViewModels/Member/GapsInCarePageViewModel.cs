/*
 * Page view model for a member's care gaps. Each refresh logs an analytics event and then defers
 * to the base class. The page counts as having data only when the current record lists at least
 * one gap.
 */
using System;
using System.Threading.Tasks;
using RalneNix.Models;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class GapsInCarePageViewModel : BaseMemberDrivenViewModel
    {
        protected override async Task RefreshViewDataFromModel(EligibilityRecord record)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("GapsInCare.List.Viewed", record.AnalyticsProperties);

            await base.RefreshViewDataFromModel(record);
        }
        protected override bool HasRequiredMemberData()
        {
            return base.HasRequiredMemberData() && CurrentRecord.GapsInCare.Count > 0;
        }
    }
}
