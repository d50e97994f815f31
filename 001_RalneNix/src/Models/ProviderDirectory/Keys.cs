/*
 * Holds the string keys for provider directory settings: search ranges, the searchable, required
 * and default-value fields of practitioner and facility searches, and whether filters are filled
 * from Solr.
 */
namespace RalneNix.Models.ProviderDirectory
{
    public class Keys
    {
        public Keys()
        {
        }

        public static string SearchRanges = "PD_SEARCH_RANGES";

        public static string PD3PractitionerSearchableFields = "PROVDIR3_PROVIDER_SEARCHABLE_FIELDS";
        public static string PD3FacilitySearchableFields = "PROVDIR3_FACILITY_SEARCHABLE_FIELDS";

        public static string PD3PractitionerRequiredFields = "PROVDIR3_PROVIDER_REQUIRED_FIELDS";
        public static string PD3FacilityRequiredFields = "PROVDIR3_FACILITY_REQUIRED_FIELDS";

        public static string PopulateFiltersFromSolr = "PopulateFiltersFromSolr";
        public static string PD3PractitionerDefaultValues = "PROVDIR3_PROVIDER_DEFAULT_VALUES";
        public static string PD3FacilityDefaultValues = "PROVDIR3_FACILITY_DEFAULT_VALUES";
    }
}
