/*
 * Copies a PractitionerRecord into get-only values for the detail page, once, at construction.
 * Null lists in the record become empty ones, so Certificates and Facilities are never null.
 * Facilities are ordered by FacilityByRankLocationComparer and each is wrapped in a
 * PractitionerFacilityViewModel, which supplies the call, map and add-contact data through
 * BaseProviderViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using RalneNix.Models.ProviderDirectory;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// The practitioner detail page: who the practitioner is, and each location, ranked, with its
    /// call, map and add-contact buttons.
    /// </summary>
    public class PractitionerDetailViewModel : BaseViewModel
    {
        public PractitionerDetailViewModel(PractitionerRecord practitioner)
        {
            FullName = practitioner.FullName;
            IsPrimaryCare = practitioner.IsPrimaryCare;
            Gender = practitioner.Gender;
            ProviderTypesCombined = practitioner.ProviderTypesCombined;
            Certificates = practitioner.BoardCerts ?? new List<BoardCert>();
            // Uses string.Join directly, not the base class Join, so entries are neither trimmed
            // nor filtered. For example, ["MD", "PhD"] gives "MD, PhD", and a null list gives an
            // empty string.
            Education = string.Join(", ", practitioner.Degrees ?? new List<string>());
            Languages = practitioner.LanguagesCombined;
            Npi = practitioner.NPIN;
            StateLicenseNumber = practitioner.StateLicenseNumber;
            // ToList runs the sort and the wrapping once, so binding the list more than once
            // neither re-sorts it nor makes new view models.
            Facilities = (practitioner.Facilities ?? new List<FacilityRecord>())
                .OrderBy(facility => facility, new FacilityByRankLocationComparer())
                .Select(facility => new PractitionerFacilityViewModel(facility))
                .ToList();
        }

        public string FullName { get; }

        public bool IsPrimaryCare { get; }

        public string Gender { get; }

        public string ProviderTypesCombined { get; }

        public IEnumerable<BoardCert> Certificates { get; }

        public string Education { get; }

        public string Languages { get; }

        public string Npi { get; }

        public string StateLicenseNumber { get; }

        public IEnumerable<PractitionerFacilityViewModel> Facilities { get; }
    }
}
