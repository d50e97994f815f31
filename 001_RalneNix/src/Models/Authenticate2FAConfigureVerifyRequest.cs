using System;

namespace RalneNix.Models
{
    /// <summary>
    /// Body that confirms setup with the code the member entered; VerifyKey goes out as
    /// "twoFactorVerifyKey", not under the response's "TwoFactorKey" name.
    /// </summary>
    public class Authenticate2FAConfigureVerifyRequest
    {
        /// <summary>
        /// Gets or sets the verification code.
        /// </summary>
        /// <value>
        /// The verification code.
        /// </value>
        [Newtonsoft.Json.JsonProperty("twoFactorVerifyCode")]
        public string VerifyCode { get; set; }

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
        /// Gets or sets the two factor key.
        /// </summary>
        /// <value>
        /// The two factor key.
        /// </value>
        [Newtonsoft.Json.JsonProperty("twoFactorVerifyKey")]
        public string VerifyKey { get; set; }
    }
}
