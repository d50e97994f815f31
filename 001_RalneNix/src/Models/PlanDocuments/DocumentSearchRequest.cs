/*
 * Holds the criteria of a document search; the JsonProperty attributes fix camel-case JSON keys
 * whatever the serializer's naming settings.
 */
using Newtonsoft.Json;
using System;

namespace RalneNix.Models.PlanDocuments
{
    public class DocumentSearchRequest
    {
        [JsonProperty("beginDate")]
        public DateTime? BeginDate { get; set; }

        [JsonProperty("endDate")]
        public DateTime? EndDate { get; set; }

        [JsonProperty("searchType")]
        public string SearchType { get; set; }

        [JsonProperty("searchId")]
        public string SearchId { get; set; }
    }
}
