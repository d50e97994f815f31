/*
 * Describes one facility in the provider directory, adding address, contact, network, service and
 * accessibility data to the shared provider fields. Location joins name, full address and first
 * phone with a separator picked by a private flag. FullAddressNoLink builds a multi-line postal
 * address from the address parts once and caches it. PractitionerRecord orders these records by
 * FacilityRank and then Location to pick the facility it shows.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RalneNix.Models.ProviderDirectory
{
    public class FacilityRecord : ProviderRecord
    {
        /// <summary>
        /// Chooses the separator in Location: true gives ", " and false, the default, gives an HTML
        /// line break.
        /// </summary>
        private bool EnableExportFormatting;
        
        #region Properties

        public Guid FacilityID { get; set; }
        public string FacilityName { get; set; }

        public Guid? AddressID { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string CountyCode { get; set; }
        public string CountyDesc { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string FacilityHours { get; set; }
        public string LanguagesCombined { get; set; }

        /// <summary>
        /// Ordering key for FacilityByRankLocationComparer: ranked facilities sort before unranked
        /// ones, and lower ranks sort first.
        /// </summary>
        public int? FacilityRank { get; set; }
        /// <summary>
        /// Cache for FullAddressNoLink; null means not yet built.
        /// </summary>
        private string _fullAddressNoLink = null;
        public string FullAddress { get; set; }
        /// <summary>
        /// Adds the full address and the first phone after the name, each preceded by the separator
        /// and each left out when empty. Example with the HTML separator: name N, address A and no
        /// phone give "N&lt;br /&gt;A".
        /// </summary>
        public string Location
        {
            get
            {
                var separator = EnableExportFormatting ? ", " : "<br />";
                return string.Format("{0}{1}{2}", FacilityName, string.IsNullOrEmpty(FullAddress) ? "" : separator + FullAddress, string.IsNullOrEmpty(Phone1) ? "" : separator + Phone1);
            }
            set
            {
                // This is here only so that jsonconverter can deserialize Location.  It will always be a calculated value
            }
        }
        public string Npin { get; set; }
        public string StateLicenseNumber { get; set; }
        public int? PanelStatusAgeMin { get; set; }
        public int? PanelStatusAgeMax { get; set; }
        public string FacilityType { get; set; }
        public List<FacilityNetwork> Networks { get; set; }
        public List<FacilityRecord> SubMedGroups { get; set; }
        /// <summary>
        /// Built on first read and then kept, so address fields changed later are not reflected. An
        /// empty result is cached too, since only null triggers a rebuild.
        /// </summary>
        public string FullAddressNoLink
        {
            get
            {
                if (_fullAddressNoLink == null)
                {
                    _fullAddressNoLink = BuildFullAddressNoLink();
                }
                return _fullAddressNoLink;
            }
        }
        public bool AcceptingNewPatients { get; set; }
        /// <summary>
        /// Line separator used between parts of FullAddressNoLink.
        /// </summary>
        private string formattedStringNewLineChar = "\n";

        /// <summary>
        /// Puts the street lines and the city on separate lines, then adds the state after a comma
        /// and the zip after a space, each separator only when text already precedes it. Example:
        /// "1 Main", city X, state ST and zip 11111 give "1 Main\nX, ST 11111"; zip alone gives
        /// "11111".
        /// </summary>
        private string BuildFullAddressNoLink()
        {
            var stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(Address1))
            {
                stringBuilder.Append(Address1);
            }
            if (!string.IsNullOrEmpty(Address2))
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(formattedStringNewLineChar);
                }
                stringBuilder.Append(Address2);

            }
            if (!string.IsNullOrEmpty(City))
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(formattedStringNewLineChar);
                }
                stringBuilder.Append(City);
            }

            if (!string.IsNullOrEmpty(State))
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }
                stringBuilder.Append(State);
            }

            if (!string.IsNullOrEmpty(Zip))
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(" ");
                }
                stringBuilder.Append(Zip);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A new dictionary on each read; the "B" format writes the id in braces with hyphens.
        /// </summary>
        public IDictionary<string, string> AnalyticsProperties
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "FacilityID", FacilityID.ToString("B") }
                };
            }
        }

        public List<Language> Languages { get; set; }

        public List<CodeDesc> Services { get; set; }

        public string QualityURL { get; set; }

        public string PCMHFlag { get; set; }

        public string TIN { get; set; }

        #endregion
        #region Accessibility
        public bool AccessibilityField1 { get; set; }
        public bool AccessibilityField2 { get; set; }
        public bool AccessibilityField3 { get; set; }
        public bool AccessibilityField4 { get; set; }
        public bool AccessibilityField5 { get; set; }
        public bool AccessibilityField6 { get; set; }
        public bool AccessibilityField7 { get; set; }
        public bool AccessibilityField8 { get; set; }
        #endregion Accessibility
    }
}
