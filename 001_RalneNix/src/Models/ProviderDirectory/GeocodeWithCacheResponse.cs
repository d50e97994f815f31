/*
 * Mirrors the nested shape of a geocoding reply: a list of results, each with a geometry holding a
 * location of latitude and longitude as public fields.
 */
using System.Collections.Generic;

namespace RalneNix.Models.ProviderDirectory
{
    public class GeocodeWithCacheResponse
    {
        public List<GeocodeWithCacheResult> results;

    }
    public class GeocodeWithCacheResult
    {
        public GeocodeWithCacheResultGeometry geometry;
    }
    public class GeocodeWithCacheResultGeometry
    {
        public GeocodeWithCacheResultLocation location;
    }
    public class GeocodeWithCacheResultLocation
    {
        public double lat;
        public double lng;
    }
    
}
