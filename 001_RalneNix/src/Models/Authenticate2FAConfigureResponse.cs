namespace RalneNix.Models
{
    /// <summary>
    /// Reply to a setup request; the JSON names here are PascalCase, unlike the request, so they
    /// must stay as declared.
    /// </summary>
    public class Authenticate2FAConfigureResponse
    {
        /// <summary>
        /// Gets or sets the image URL.
        /// </summary>
        /// <value>
        /// The image URL.
        /// </value>
        [Newtonsoft.Json.JsonProperty("ImageUrl")]
        public string ImageUrl { get; set; }

        ///<summary>Gets or sets the two factor key.</summary>
        ///<value>
        /// The two factor key.
        /// </value>
        [Newtonsoft.Json.JsonProperty("TwoFactorKey")]
        public string TwoFactorKey { get; set; }
    
        ///<summary>Gets or sets the message.</summary>
        ///<value>
        /// The message.
        /// </value>
        [Newtonsoft.Json.JsonProperty("Message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Authenticate2FAConfigureResponse"/> is success.
        /// </summary>
        /// <value>
        ///   <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        [Newtonsoft.Json.JsonProperty("Success")]
        public bool Success { get; set; }
    }
}
