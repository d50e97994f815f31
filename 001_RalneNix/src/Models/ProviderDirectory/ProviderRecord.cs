/*
 * Defines the fields that practitioner and facility records share, and the code-and-description
 * pair reused for types, specialties, languages and networks. FacilityNetwork covers a facility's
 * network membership: it turns a panel status code into localized text and its age limits into a
 * range string.
 */
using System;
using System.Collections.Generic;

namespace RalneNix.Models.ProviderDirectory
{
    public class ProviderRecord
    {
        #region Properties

        public string OrgProviderID { get; set; }
        /// <summary>
        /// Each list sits next to a separately set Combined string that is not derived from it.
        /// </summary>
        public IList<CodeDesc> ProviderTypes { get; set; }
        public string ProviderTypesCombined { get; set; }
        public IList<CodeDesc> Specialties { get; set; }
        public string SpecialtiesCombined { get; set; }
        #endregion
    }
    public class CodeDesc
    {
        public string Code { get; set; }
        public string Desc { get; set; }
    }

    public class Language : CodeDesc
    {
        public int Interpreter { get; set; }
    }

    public class FacilityNetwork : CodeDesc
    {
        public DateTime? EffectiveEnd { get; set; }
        public DateTime? EffectiveStart { get; set; }
        public string PanelStatus { get; set; }
        public int? PanelStatusAgeMax { get; set; }
        public int? PanelStatusAgeMin { get; set; }
        public string PanelStatusGender { get; set; }

        /// <summary>
        /// Maps Y or 1 to accepting new patients, N or 0 to not accepting, E to existing patients,
        /// R to referral only, H to facility and M to Medicare resource texts. Letters match in any
        /// case; any other code gives an empty string.
        /// </summary>
        public string FacilityPanelStringStatus
        {
            get
            {
                // A null PanelStatus throws NullReferenceException here, since Equals is called on
                // it first.
                if (PanelStatus.Equals("Y", StringComparison.OrdinalIgnoreCase) || PanelStatus == "1")
                {
                    return RalneNix.Properties.HxResources.AcceptingNewPatients;
                }

                if (PanelStatus.Equals("N", StringComparison.OrdinalIgnoreCase) || PanelStatus == "0")
                {
                    return RalneNix.Properties.HxResources.NotAcceptingNewPatients;
                }

                if (PanelStatus.Equals("E", StringComparison.OrdinalIgnoreCase))
                {
                    return RalneNix.Properties.HxResources.AcceptingExistingPatients;
                }

                if (PanelStatus.Equals("R", StringComparison.OrdinalIgnoreCase))
                {
                    return RalneNix.Properties.HxResources.AcceptingReferralOnly;
                }

                if (PanelStatus.Equals("H", StringComparison.OrdinalIgnoreCase))
                {
                    return RalneNix.Properties.HxResources.AcceptingFacility;
                }

                if (PanelStatus.Equals("M", StringComparison.OrdinalIgnoreCase))
                {
                    return RalneNix.Properties.HxResources.AcceptingMedicare;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Needs both limits: min 0 and max 18 give "0 to 18", and if either is missing the result
        /// is an empty string.
        /// </summary>
        public string FacilityPanelAgeRange
        {
            get
            {
                if (!PanelStatusAgeMin.HasValue || !PanelStatusAgeMax.HasValue)
                {
                    return string.Empty;
                }
                return $"{PanelStatusAgeMin.Value} to {PanelStatusAgeMax.Value}";
            }
        }
    }

    public class BoardCert
    {
        public DateTime? ExpDate { get; set; }
        public DateTime? IssueDate { get; set; }
        public string Name { get; set; }
        public string Specialty { get; set; }
        public string Status { get; set; }
    }

}
