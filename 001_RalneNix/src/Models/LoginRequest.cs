/*
 * Login request body whose JsonProperty attributes write username, password and two-factor type
 * and code under camel-case JSON names.
 */
using Newtonsoft.Json;

namespace RalneNix.Models;

public class LoginRequest
{
    [JsonProperty(PropertyName = "username")]
    public string? Username { get; set; }

    [JsonProperty(PropertyName = "password")]
    public string? Password { get; set; }

    [JsonProperty(PropertyName = "twoFactorType")]
    public string? TwoFactorType { get; set; }

    [JsonProperty(PropertyName = "twoFactorCode")]
    public string? TwoFactorCode { get; set; }
}
