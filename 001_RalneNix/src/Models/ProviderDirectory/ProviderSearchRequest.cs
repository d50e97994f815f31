using RalneNix.Properties;

namespace RalneNix.Models.ProviderDirectory
{
    public class ProviderSearchRequest : SearchRequestBase
    {
        public ProviderSearchRequest()
        {
        }

        public SearchMode SearchMode { get; set; }

        public double Radius { get; set; }

        /// <summary>
        /// Where the search looks, as the search pages word it: around the device, or around the
        /// typed location; empty for a typed search without a location.
        /// </summary>
        public string GetSearchRadiusMessage()
        {
            var locationText = GetSearchModifier("locationtext");
            switch (SearchMode)
            {
                case SearchMode.CurrentLocation:
                    return string.Format(HxResources.ProvDirCurrentLocationRadiusMsg, Radius);
                case SearchMode.Address when !string.IsNullOrWhiteSpace(locationText):
                    return string.Format(HxResources.ProvDirTextLocationRadiusMsg, Radius, locationText);
                default:
                    return "";
            }
        }
    }

}
