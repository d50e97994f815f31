/*
 * Address and postal code to geocode; both start empty, not null.
 */
namespace RalneNix.Models.ProviderDirectory
{
    public class GeocodeWithCacheRequest
    {
        public string address = "";
        public string postalCode = "";
    }
}
