/*
 * Builds the facility detail page's values once, in the constructor, from a FacilityRecord. The
 * base constructor fills the name, address, phone and position, and this constructor adds the
 * identifiers, hours, age range and three comma-joined lists, so the properties are get-only and
 * raise no change notices.
 */
using System.Linq;
using RalneNix.Models.ProviderDirectory;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// The facility detail page: the facility's contact data, numbers, hours and the networks and
    /// medical groups it belongs to.
    /// </summary>
    public class FacilityDetailViewModel : BaseProviderViewModel
    {
        public FacilityDetailViewModel(FacilityRecord facility)
            : base(facility)
        {
            Npi = facility.Npin;
            StateLicenseNumber = facility.StateLicenseNumber;
            FacilityHours = facility.FacilityHours;
            AgeRange = GetAgeRange(facility);
            FacilityType = facility.FacilityType;
            // A non-null LanguagesCombined is used as it is, even when blank. Otherwise the
            // language descriptions are joined, with blank ones dropped by Join, and a null list
            // gives an empty string.
            Languages = facility.LanguagesCombined ?? Join(", ", facility.Languages?.Select(language => language.Desc).ToArray() ?? new string[0]);
            Networks = Join(", ", facility.Networks?.Select(network => network.Desc).ToArray() ?? new string[0]);
            MedicalGroups = Join(", ", facility.SubMedGroups?.Select(group => group.FacilityName).ToArray() ?? new string[0]);
        }

        public string Npi { get; }

        public string StateLicenseNumber { get; }

        public string FacilityHours { get; }

        public string AgeRange { get; }

        public string FacilityType { get; }

        public string Languages { get; }

        public string Networks { get; }

        public string MedicalGroups { get; }
    }
}
