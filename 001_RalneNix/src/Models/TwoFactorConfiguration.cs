/*
 * Describes one two-factor option: its masked channel, whether a code must be sent first, and its
 * type, which TypeName maps to a display label.
 */
using Newtonsoft.Json;

namespace RalneNix.Models;

public class TwoFactorConfiguration
{
    public string? MaskedChannel { get; set; }
    public bool SendCodeRequired { get; set; }
    public TwoFactorType Type { get; set; }
    public string TypeName
    {
        get
        {
            switch (Type)
            {
                case TwoFactorType.EMAIL:
                    return "Email";
                case TwoFactorType.TOTP:
                    return "Authenticator";
                case TwoFactorType.SMS:
                    return "Text";
                case TwoFactorType.FIXED:
                    return "Fixed";
                default:
                    // Any TwoFactorType other than the four listed yields an empty label.
                    return "";
            }
        }
    }
}
