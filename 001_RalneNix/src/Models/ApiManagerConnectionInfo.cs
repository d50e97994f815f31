using System;

namespace RalneNix.Models
{
    /// <summary>
    /// This class holds the connectivity information for the local configuration file for iOS to communicate with the
    /// creator's API Management offering
    /// </summary>
    public class ApiManagerConnectionInfo
    {
        /// <summary>
        /// Not read by the Hostname property, which keeps its own auto-backed value.
        /// </summary>
        private string _hostname;

        /// <summary>
        /// The hostname of the creator's API Management
        /// shared across products
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// The public Guid of the site from the control panel
        /// </summary>
        public Guid SiteId { get; set; }

        /// <summary>
        /// The App Config id from the control panel
        /// </summary>
        public long AppConfigId { get; set; }

        /// <summary>
        /// Provides last login information sent from the server
        /// </summary>
        public LoginResult LoginResult { get; set; }
    }
}
