using RalneNix.Models.ProviderDirectory;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// A facility as a row of the facility search results shows it.
    /// </summary>
    public class FacilitySummaryViewModel : BaseProviderViewModel
    {
        public FacilitySummaryViewModel(FacilityRecord facility)
            : base(facility)
        {
            OrgProviderId = facility.OrgProviderID;
        }

        /// <summary>
        /// The id the facility detail page looks the facility up by.
        /// </summary>
        public string OrgProviderId { get; }
    }
}
