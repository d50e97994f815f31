using System.Collections.Generic;
using System.Linq;
using RalneNix.Models.ProviderDirectory;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// A practitioner as a row of the practitioner search results shows it; the address, phone
    /// and position are those of the practitioner's first facility.
    /// </summary>
    public class PractitionerSummaryViewModel : BaseProviderViewModel
    {
        public PractitionerSummaryViewModel(PractitionerRecord practitioner)
        {
            OrgProviderId = practitioner.OrgProviderID;
            Name = practitioner.FullName;
            SpecialtiesCombined = practitioner.SpecialtiesCombined;
            ProviderTypesCombined = practitioner.ProviderTypesCombined;
            Specialties = practitioner.Specialties ?? new List<CodeDesc>();
            Facilities = (practitioner.Facilities ?? new List<FacilityRecord>())
                .OrderBy(facility => facility, new FacilityByRankLocationComparer())
                .Select(facility => new PractitionerFacilityViewModel(facility))
                .ToList();

            if (practitioner.Facilities?.Count > 0)
            {
                FacilityName = practitioner.FacilityName;
                AcceptingNewPatients = practitioner.FacilityAcceptingNewPatients;
                FullAddress = practitioner.FacilityFullAddress;
                Phone = practitioner.FacilityPhone;
                Address1 = practitioner.FacilityAddress1;
                Address2 = practitioner.FacilityAddress2;
                City = practitioner.FacilityCity;
                State = practitioner.FacilityState;
                Zip = practitioner.FacilityZip;
                Latitude = practitioner.FacilityLatitude;
                Longitude = practitioner.FacilityLongitude;
            }
        }

        /// <summary>
        /// The id the practitioner detail page looks the practitioner up by.
        /// </summary>
        public string OrgProviderId { get; }

        public IList<CodeDesc> Specialties { get; }

        public IEnumerable<PractitionerFacilityViewModel> Facilities { get; }
    }
}
