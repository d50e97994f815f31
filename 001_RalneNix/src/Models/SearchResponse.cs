/*
 * Generic page of search results with total and denied record counts, an export key and optional
 * facets, the members marked DataMember with Order 0 to 4. The provider and address properties can
 * only be set internally. The fullest constructor chains through the shorter ones, then copies
 * each facet pair into a new SearchFacets.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalneNix.Models;

public class SearchResponse<T>
{
    [DataMember(Order = 0)]
    public IList<T>? Records { get; set; }

    [DataMember(Order = 1)]
    public int TotalRecordCount { get; set; }

    [DataMember(Order = 2)]
    public int DeniedRecordCount { get; set; }

    [DataMember(Order = 3)]
    public string? ExportKey { get; set; }

    [DataMember(Order = 4)]
    public SearchFacets? Facets { get; set; }

    public string FullName { get; internal set; }

    public string FacilityName { get; internal set; }

    public string Address1 { get; internal set; }

    public string Address2 { get; internal set; }

    public string FullAddress { get; internal set; }

    public string City { get; internal set; }

    public string County { get; internal set; }

    public string State { get; internal set; }

    public double? Latitude { get; internal set; }

    public double? Longitude { get; internal set; }

    public string Phone { get; internal set; }

    public SearchResponse()
    {
    }

    public SearchResponse(IList<T> records, int totalRecordCount, int deniedRecordCount) : this()
    {
        DeniedRecordCount = deniedRecordCount;
        TotalRecordCount = totalRecordCount;
        Records = records;
    }

    public SearchResponse(IList<T> records, int totalRecordCount, int deniedRecordCount,
        IEnumerable<KeyValuePair<string, int>> facets) : this(records, totalRecordCount, deniedRecordCount)
    {
        // A null facet sequence leaves Facets null, while an empty one yields an empty
        // SearchFacets. A repeated facet key throws from SearchFacets.Add.
        if (facets != null)
        {
            Facets = new SearchFacets();
            foreach (var facet in facets)
            {
                Facets.Add(facet.Key, facet.Value);
            }
        }
    }
}
