using Newtonsoft.Json;

namespace RalneNix.Models;

/// <summary>
/// Request to send a two-factor code.
/// </summary>
public class SendCodeRequest
{
    /// <summary>
    /// Username is required when first sending the code but not when resending the same code.
    /// </summary>
    [JsonProperty(PropertyName = "username")]
    public string? Username { get; set; }

    /// <summary>
    /// Serialized as the enum's numeric value unless a converter is registered elsewhere.
    /// </summary>
    [JsonProperty(PropertyName = "twoFactorType")]
    public TwoFactorType TwoFactorType { get; set; }

    /// <summary>
    /// SavedDataID is required when resending the same code but not the first time.
    /// </summary>
    [JsonProperty(PropertyName = "savedDataId")]
    public string? SavedDataId { get; set; }
}
