/*
 * Collects facet names with their counts and serializes them through ISerializable, writing each
 * facet as a named integer value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalneNix.Models;

[Serializable]
public class SearchFacets : ISerializable
{
    #region Fields

    private Dictionary<string, int> facets = new Dictionary<string, int>();

    #endregion

    #region Constructors and Destructors

    public SearchFacets()
    {
    }

    /// <summary>
    /// This constructor reads nothing from info, so an instance built by it starts with no facets.
    /// </summary>
    public SearchFacets(SerializationInfo info, StreamingContext context)
    {
    }

    #endregion

    #region Public Methods and Operators

    public void Add(string facet, int count)
    {
        // Dictionary.Add throws ArgumentException if the same facet name is added twice.
        facets.Add(facet, count);
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        foreach (var key in facets.Keys)
        {
            info.AddValue(key, facets[key]);
        }
    }

    #endregion
}
