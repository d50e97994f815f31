using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace RalneNix.Models;

/// <summary>
/// Sign-in outcome. TwoFactorNeeded or PromptForSetup means another step comes before a session
/// exists.
/// </summary>
public class LoginResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public bool TwoFactorNeeded { get; set; }
    public bool PromptForSetup { get; set; }
    public string? LockedUntil { get; set; }

    /// <summary>
    /// Session fields are set only on success.
    /// </summary>
    public Guid? SessionID { get; set; }
    public string? SessionKey { get; set; }
    public string? SavedDataId { get; set; }
    public List<Cookie>? CustomCookies { get; set; }
    /// <summary>
    /// The guid of the user; provides access to values set on a user like accumulators or profile details.
    /// </summary>
    public Guid? UserId { get; set; }

    /// <summary>
    /// The guid of the original session; if this value is not null, it means the current user is imitating a user.
    /// </summary>
    public Guid? ImitateSessionID { get; set; }

    /// <summary>
    /// The original session key; if this value is not null, it means the current user is imitating a user.
    /// </summary>
    public string? ImitateSessionKey { get; set; }

    /// <summary>
    /// The guid of the original user; if this value is not null, it means the current user is imitating a user.
    /// </summary>
    public Guid? ImitateUserId { get; set; }

    /// <summary>
    /// Bound from the JSON key TwoFactorTypes. It is never null, so an empty list means no
    /// channels.
    /// </summary>
    [JsonProperty(PropertyName = "TwoFactorTypes")]
    public IList<TwoFactorConfiguration> TwoFactorConfigurations { get; set; } = new List<TwoFactorConfiguration>();
}
