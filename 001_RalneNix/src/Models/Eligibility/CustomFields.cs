using System.Collections.Generic;

namespace RalneNix.Models.Eligibility
{
    /// <summary>
    /// The eligibility fields a site shows, in order, read from the service setting
    /// ELIGIBILITY_FIELDS, e.g.
    /// {"PersonalInfo":[{"FieldName":"FullName","Title":"Name"}],"PlanInfo":[...]}.
    /// </summary>
    public class CustomFields
    {
        public List<Fields> PersonalInfo { get; set; }

        public List<Fields> PlanInfo { get; set; }
    }
}
