/*
 * Service record with ID, display name, org and settings; the JSON name MobileUIServiceName maps
 * to the display name.
 */
using RalneNix.Core;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalneNix.Models;

public class Service
{
    public Guid ServiceID { get; set; }

    [JsonProperty("MobileUIServiceName")]
    public string? DisplayName { get; set; }
    public Guid OrgID { get; set; }

    public List<Setting>? Settings { get; set; }

    public string? GetMemberIdentifierSetting()
    {
        // Returns null when Settings is null or has no MEMBER_IDENTIFIER entry; otherwise returns
        // the first match's value.
        return Settings?.Find(x => x.Name == "MEMBER_IDENTIFIER")?.Value;
    }
}
