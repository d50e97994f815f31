using System;

namespace RalneNix.Models
{
    /// <summary>
    /// Body posted to set up a two-factor method; the JSON names, including the casing of
    /// "fixedtwoFactorText", must match what the server reads.
    /// </summary>
    public class Authenticate2FAConfigureRequest
    {
        /// <summary>
        /// Gets or sets the type of the two factor authentication.
        /// </summary>
        /// <value>
        /// The type of the two factor authentication.
        /// </value>
        [Newtonsoft.Json.JsonProperty("twoFactorType")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>
        /// The phone number.
        /// </value>
        [Newtonsoft.Json.JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the fixed two factor text.
        /// </summary>
        /// <value>
        /// The fixed two factor text.
        /// </value>
        [Newtonsoft.Json.JsonProperty("fixedtwoFactorText")]
        public string FixedTwoFactorText { get; set; }
    }
}
