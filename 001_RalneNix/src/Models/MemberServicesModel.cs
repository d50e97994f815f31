/*
 * Enumerations for member services: mobile service kinds, payor member roles and two-factor
 * authentication methods.
 */
using RalneNix.Models.Claims;
using RalneNix.Models.Messaging;
using RalneNix.Models.ProviderDirectory;
using RalneNix.Models.RoutingCards;
using Newtonsoft.Json;
using System;

namespace RalneNix.Models
{
    /// <summary>
    /// Type of the service
    /// </summary>
    [JsonConverter(typeof(SafeStringEnumConverter<MobileServiceType>), MobileServiceType.Unknown)]
    public enum MobileServiceType
    {
        Home = 0,
        ProviderDirectory = 1,
        Claims = 2,
        Eligibility = 3,
        IDCard = 4,
        Accumulators = 5,
        MessagingV2 = 6,
        PlanDocuments = 7,
        ProfileV2 = 8,
        MessagingV3 = 9,
        Flex = 10,

        /// <summary>
        /// Unknown is also the argument given to the SafeStringEnumConverter declared on this enum.
        /// </summary>
        Unknown = 11
    }

    public enum PayorMemberType
    {
        Subscriber = 0,
        Dependent = 1,
        ResponsibleParty = 2,
        /// <summary>
        /// This is the only negative value, which keeps it apart from the real roles numbered 0 to
        /// 2.
        /// </summary>
        Unknown = -1
    }

    /// <summary>
    /// The names and numbers 1 to 4 match ConfigurationStateType, which has SELECT in place of NONE
    /// at 0.
    /// </summary>
    public enum TwoFactorType
    {
        NONE = 0,
        TOTP = 1,
        SMS = 2,
        EMAIL = 3,
        FIXED = 4
    }
}
