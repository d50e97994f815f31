/*
 * Describes one practitioner and exposes the main facility's address and contact details as flat
 * properties. Each of these calls FirstFacility, which sorts Facilities with
 * FacilityByRankLocationComparer and takes the first. Ranked facilities win, and unranked ones
 * fall back to Location text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneNix.Models.ProviderDirectory
{
    public class PractitionerRecord : ProviderRecord
    {
        #region Properties
        public Guid PractitionerID { get; set; }

        public string FullName { get; set; }
        public IList<FacilityRecord> Facilities { get; set; }

        /// <summary>
        /// Each read sorts Facilities again; a null list throws, while an empty one yields null
        /// here.
        /// </summary>
        public string FacilityName => FirstFacility()?.FacilityName;
        public string FacilityAddress1 => FirstFacility()?.Address1;
        public string FacilityAddress2 => FirstFacility()?.Address2;
        public string FacilityCity => FirstFacility()?.City;
        public string FacilityCounty => FirstFacility()?.CountyDesc;
        public string FacilityState => FirstFacility()?.State;
        public string FacilityZip => FirstFacility()?.Zip;
        public string FacilityFullAddress => FirstFacility()?.FullAddressNoLink;
        public double? FacilityLatitude => FirstFacility()?.Lat;
        public double? FacilityLongitude => FirstFacility()?.Lon;
        public string FacilityPhone => FirstFacility()?.Phone1;
        /// <summary>
        /// Falls back to false when there is no facility.
        /// </summary>
        public bool FacilityAcceptingNewPatients => FirstFacility()?.AcceptingNewPatients ?? false;


        public string Gender { get; set; }
        /// <summary>
        /// Whether the practitioner serves as a primary care provider.
        /// </summary>
        public bool IsPrimaryCare { get; set; }
        public string LanguagesCombined { get; set; }
        public string Specialty { get; set; }
        public string NPIN { get; set; }
        public string StateLicenseNumber { get; set; }
        public IList<string> Degrees { get; set; }
        public IList<BoardCert> BoardCerts { get; set; }
        #endregion
        #region Helpers
        /// <summary>
        /// Returns null for an empty list; OrderBy is stable, so equal facilities keep their list
        /// order.
        /// </summary>
        private FacilityRecord FirstFacility()
        {
            return Facilities.OrderBy(x => x, new FacilityByRankLocationComparer()).FirstOrDefault();
        }
        #endregion Helpers

        public IDictionary<string, string> AnalyticsProperties
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "PractitionerID", PractitionerID.ToString("B") }
                };
            }
        }
    }

    public class FacilityByRankLocationComparer : IComparer<FacilityRecord>
    {
        /// <summary>
        /// Puts ranked before unranked, then orders by ascending rank, then by Location. Example:
        /// ranks 2 and 5 give -3, so rank 2 sorts first.
        /// </summary>
        public int Compare(FacilityRecord x, FacilityRecord y)
        {
            if (x?.FacilityRank != null && y?.FacilityRank == null)
            {
                return -1;
            }

            if (y?.FacilityRank != null && x?.FacilityRank == null)
            {
                return 1;
            }

            if (x?.FacilityRank != null && y?.FacilityRank != null)
            {
                return x.FacilityRank.Value - y.FacilityRank.Value;
            }

            // Reached when neither record has a rank; String.Compare here is culture-sensitive.
            return String.Compare(x.Location, y.Location);
        }
    }
}
