/*
 * Carries filter-lookup options: a facility-search flag and a language that starts as "en". The
 * parameterless constructor chains with false.
 */
namespace RalneNix.Models.ProviderDirectory
{
    public class FilterSearchRequest
    {
        public bool forFacility { get; set; }
        public string language { get; set; }
        private string defaultLanguage = "en";

        public FilterSearchRequest() : this(false)
        {
        }
        
        public FilterSearchRequest(bool isFacilitySearch)
        {
            this.forFacility = isFacilitySearch;
            this.language = defaultLanguage;
        }
    }
}
