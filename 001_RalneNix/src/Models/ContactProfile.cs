/*
 * Holds a user's contact details and per-channel contact permissions as read from JSON, and builds
 * a multi-line postal address for display.
 */
using Newtonsoft.Json;

namespace RalneNix.Models
{
    public class ContactProfile
    {
        public string EmailAddress { get; set; }
        public string EmailAddressException { get; set; }
        public string VoiceNumber { get; set; }
        public string MobileNumber { get; set; }
        public string FaxNumber { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }

        /// <summary>
        /// Computed only for display, so it is kept out of JSON in both directions.
        /// </summary>
        [JsonIgnore]
        public string FullAddress
        {
            get
            {
                // Line one is always present; lines two and three are added only when not blank,
                // then a blank line precedes the city line, e.g. A1, empty, empty, C, S, Z gives
                // "A1\r\n\r\nC, S Z".
                string address = Address1 + "\r\n";

                if (!string.IsNullOrWhiteSpace(Address2))
                    address += Address2 + "\r\n";

                if (!string.IsNullOrWhiteSpace(Address3))
                    address += Address3 + "\r\n";

                address += "\r\n" + City + ", " +
                        State + " " + ZipCode;
                return address;
            }
        }
        public bool EmailContactPermission { get; set; }
        public bool VoiceContactPermission { get; set; }
        public bool MobileContactPermission { get; set; }
        public bool FaxContactPermission { get; set; }
        public bool USMailContactPermission { get; set; }
    }
}
