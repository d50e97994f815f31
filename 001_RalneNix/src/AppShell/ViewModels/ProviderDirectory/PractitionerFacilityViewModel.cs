/*
 * Adds to the facility's base values the details the practitioner detail page shows for each
 * location: hours, website, services, yes/no texts, languages, accessibility features and
 * networks. Every value is built once in the constructor from the FacilityRecord and the
 * HxResources strings.
 */
using System.Collections.Generic;
using System.Linq;
using RalneNix.Models.ProviderDirectory;
using RalneNix.Properties;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// One of a practitioner's locations on the practitioner detail page.
    /// </summary>
    public class PractitionerFacilityViewModel : BaseProviderViewModel
    {
        public PractitionerFacilityViewModel(FacilityRecord facility)
            : base(facility)
        {
            FacilityHours = facility.FacilityHours;
            Website = facility.QualityURL;
            Services = Join(", ", facility.Services?.Select(service => service.Desc).ToArray() ?? new string[0]);
            // AcceptingNewPatients is a bool, so this is always either YesText or NoText.
            AcceptingPatientsAsStr = facility.AcceptingNewPatients ? HxResources.YesText : HxResources.NoText;
            AgeRange = GetAgeRange(facility);
            // A non-null LanguagesCombined wins, even when blank. Otherwise the language
            // descriptions are joined, and a null list gives an empty string.
            LanguagesCombined = facility.LanguagesCombined ?? Join(", ", facility.Languages?.Select(language => language.Desc).ToArray() ?? new string[0]);
            // Yes when any language has a nonzero Interpreter value. A null list gives null from
            // the null-conditional, null == true is false, and so the result is NoText, as it is
            // for an empty list.
            MedicalInterpretor = facility.Languages?.Any(language => language.Interpreter != 0) == true ? HxResources.YesText : HxResources.NoText;
            // Each flag that is set contributes its resource text and each unset flag gives null,
            // which Join drops. With only flags 2 and 5 set, the result is those two texts
            // separated by ", ". With none set, it is empty.
            AccessibilityString = Join(", ", new[]
            {
                facility.AccessibilityField1 ? HxResources.AccessibilityField1 : null,
                facility.AccessibilityField2 ? HxResources.AccessibilityField2 : null,
                facility.AccessibilityField3 ? HxResources.AccessibilityField3 : null,
                facility.AccessibilityField4 ? HxResources.AccessibilityField4 : null,
                facility.AccessibilityField5 ? HxResources.AccessibilityField5 : null,
                facility.AccessibilityField6 ? HxResources.AccessibilityField6 : null,
                facility.AccessibilityField7 ? HxResources.AccessibilityField7 : null,
                facility.AccessibilityField8 ? HxResources.AccessibilityField8 : null
            });
            TIN = facility.TIN;
            PCMH = facility.PCMHFlag;
            // The facility's Npin, the same value FacilityDetailViewModel shows as Npi.
            GroupNPI = facility.Npin;
            // Null becomes an empty list, so HasNetworkItems can call Any without a null check.
            Networks = facility.Networks ?? new List<FacilityNetwork>();
        }

        public string FacilityHours { get; }

        public string Website { get; }

        public string Services { get; }

        public string AcceptingPatientsAsStr { get; }

        public string AgeRange { get; }

        public string LanguagesCombined { get; }

        public string MedicalInterpretor { get; }

        public string AccessibilityString { get; }

        public string TIN { get; }

        public string PCMH { get; }

        public string GroupNPI { get; }

        public IEnumerable<FacilityNetwork> Networks { get; }

        /// <summary>
        /// Computed on each read and never announced; it cannot go stale because Networks is fixed
        /// at construction.
        /// </summary>
        public bool HasNetworkItems => Networks.Any();
    }
}
