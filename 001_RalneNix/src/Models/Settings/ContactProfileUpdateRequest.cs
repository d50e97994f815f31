/*
 * Builds JSON request bodies for profile changes. ContactProfileUpdateRequest takes a snapshot of
 * a ContactProfile's email, phone numbers and contact permissions under a contactProfile key, with
 * Directive fixed to "update". ProfileUpdateRequest wraps username and email under a profile key,
 * and ProfileUpdate uses Newtonsoft's ShouldSerialize convention to write Username only when a
 * username update is allowed.
 */
using Newtonsoft.Json;

namespace RalneNix.Models.Settings;

public class ContactProfileUpdateRequest
{
    [JsonProperty(PropertyName = "contactProfile")]
    public ContactProfileUpdate ContactProfileUpdate { get; }

    public ContactProfileUpdateRequest(ContactProfile contactProfile)
    {
        // The values are copied at construction, so later edits to the ContactProfile do not reach
        // this request.
        ContactProfileUpdate = new ContactProfileUpdate(contactProfile);
    }
}

public class ContactProfileUpdate
{
    public string EmailAddress { get; }
    public string VoiceNumber { get; }
    public string MobileNumber { get; }
    public string FaxNumber { get; }
    public bool EmailContactPermission { get; }
    public bool VoiceContactPermission { get; }
    public bool MobileContactPermission { get; }
    public bool FaxContactPermission { get; }
    public bool USMailContactPermission { get; }
    /// <summary>
    /// Get-only and computed, so every serialized update carries the same directive and callers
    /// cannot change it.
    /// </summary>
    public string Directive { get => "update"; }

    public ContactProfileUpdate(ContactProfile contactProfile)
    {
        EmailAddress = contactProfile.EmailAddress;
        VoiceNumber = contactProfile.VoiceNumber;
        MobileNumber = contactProfile.MobileNumber;
        FaxNumber = contactProfile.FaxNumber;
        EmailContactPermission = contactProfile.EmailContactPermission;
        VoiceContactPermission = contactProfile.VoiceContactPermission;
        MobileContactPermission = contactProfile.MobileContactPermission;
        FaxContactPermission = contactProfile.FaxContactPermission;
        USMailContactPermission = contactProfile.USMailContactPermission;
    }
}

public class ProfileUpdateRequest
{
    [JsonProperty(PropertyName = "profile")]
    public ProfileUpdate Profile { get; }

    public ProfileUpdateRequest(string username, string emailAddress, bool usernameUpdateAllowed)
    {
        Profile = new ProfileUpdate(username, emailAddress, usernameUpdateAllowed);
    }
}

public class ProfileUpdate
{
    public string Username { get; }
    public string EmailAddress { get; }

    /// <summary>
    /// E.g. with usernameUpdateAllowed false, the profile JSON carries EmailAddress but no
    /// Username.
    /// </summary>
    public bool ShouldSerializeUsername() => UsernameUpdateAllowed;

    /// <summary>
    /// It is private, so default Newtonsoft serialization leaves the flag itself out of the JSON.
    /// </summary>
    private bool UsernameUpdateAllowed { get; }

    public ProfileUpdate(string username, string emailAddress, bool usernameUpdateAllowed)
    {
        Username = username;
        EmailAddress = emailAddress;
        UsernameUpdateAllowed = usernameUpdateAllowed;
    }
}
