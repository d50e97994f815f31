using System.Linq;
using RalneNix.AppShell.Helpers;
using RalneNix.Models;
using RalneNix.Models.ProviderDirectory;
using Xamarin.Essentials;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// A provider (practitioner or facility) as a list row or detail page shows it: its name,
    /// address and phone. It is the source of the call, map and add-contact buttons.
    /// </summary>
    public abstract class BaseProviderViewModel : BaseViewModel, ICallableViewModel, IMappableViewModel, IPhoneContactViewModel
    {
        protected BaseProviderViewModel()
        {
        }

        /// <summary>
        /// Takes the name, address, phone and position of a facility.
        /// </summary>
        protected BaseProviderViewModel(FacilityRecord facility)
        {
            Name = facility.FacilityName;
            FacilityName = facility.FacilityName;
            SpecialtiesCombined = facility.SpecialtiesCombined;
            ProviderTypesCombined = facility.ProviderTypesCombined;
            AcceptingNewPatients = facility.AcceptingNewPatients;
            FullAddress = facility.FullAddressNoLink;
            Phone = facility.Phone1;
            Address1 = facility.Address1;
            Address2 = facility.Address2;
            City = facility.City;
            State = facility.State;
            Zip = facility.Zip;
            Latitude = facility.Lat;
            Longitude = facility.Lon;
        }

        public string Name { get; protected set; }

        public string FacilityName { get; protected set; }

        public string SpecialtiesCombined { get; protected set; }

        public string ProviderTypesCombined { get; protected set; }

        public bool AcceptingNewPatients { get; protected set; }

        public string FullAddress { get; protected set; }

        public string Phone { get; protected set; }

        public string Address1 { get; protected set; }

        public string Address2 { get; protected set; }

        public string City { get; protected set; }

        public string State { get; protected set; }

        public string Zip { get; protected set; }

        public double? Latitude { get; protected set; }

        public double? Longitude { get; protected set; }

        public string GetPrimaryPhone()
        {
            return Phone;
        }

        /// <summary>
        /// The address, with the position when both coordinates are known; null when there is
        /// neither an address nor a position.
        /// </summary>
        public Placemark GetPlacemark()
        {
            var hasPosition = Latitude.HasValue && Longitude.HasValue;
            if (!hasPosition && string.IsNullOrEmpty(GetFullAddress()))
            {
                return null;
            }

            return new Placemark
            {
                Location = hasPosition ? new Location(Latitude.Value, Longitude.Value) : null,
                FeatureName = FacilityName,
                Thoroughfare = Join(" ", Address1, Address2),
                Locality = City,
                AdminArea = State,
                PostalCode = Zip,
                CountryName = MapHelper.UsCountryDesc
            };
        }

        /// <summary>
        /// One line, e.g. "200 Lake Shore Dr, Springfield, IL 62704"; empty without any part.
        /// </summary>
        public string GetFullAddress()
        {
            return Join(", ", Address1, Address2, City, Join(" ", State, Zip));
        }

        public PhoneContact Get()
        {
            return new PhoneContact(this);
        }

        /// <summary>
        /// The ages a facility takes, e.g. "18 to 65"; empty unless both ends are known.
        /// </summary>
        protected static string GetAgeRange(FacilityRecord facility)
        {
            return facility.PanelStatusAgeMin.HasValue && facility.PanelStatusAgeMax.HasValue
                ? $"{facility.PanelStatusAgeMin.Value} to {facility.PanelStatusAgeMax.Value}"
                : string.Empty;
        }

        protected static string Join(string separator, params string[] parts)
        {
            return string.Join(separator, parts.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
        }
    }
}
