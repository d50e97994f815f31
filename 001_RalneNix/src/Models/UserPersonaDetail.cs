/*
 * Persona record read from JSON, whose eligibility arrives as a JSON string in the private
 * _gdValue field. Eligibility parses that string on first read and caches the result, so later
 * reads return the same object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalneNix.Models;

public class UserPersonaDetail
{
    /// <summary>
    /// JsonProperty on a private field lets Newtonsoft fill it from JSON without exposing it
    /// publicly.
    /// </summary>
    [JsonProperty(PropertyName = "_gdValue")]
    private string? _gdValue;

    private UserPersonaEligibility _eligibility;

    [JsonProperty(PropertyName = "_personaID")]
    public Guid PersonaID { get; set; }

    [JsonProperty(PropertyName = "_gdName")]
    public string? GDName { get; set; }

    [JsonProperty(PropertyName = "_modDateTime")]
    public DateTime? ModDateTime { get; set; }

    public UserPersonaEligibility? Eligibility
    {
        get
        {
            // A null parse result, as from the JSON text null, is not cached, so the next read
            // parses again.
            if (_eligibility == null)
            {
                _eligibility = GetEligibilityFromValue();
            }

            return _eligibility;
        }
    }

    private UserPersonaEligibility? GetEligibilityFromValue()
    {
        try
        {
            return JsonConvert.DeserializeObject<UserPersonaEligibility>(_gdValue);
        }
        catch (Exception)
        {
            return new UserPersonaEligibility();
        }
    }
}

public class UserPersonaEligibility
{
    public string ProfileType { get; set; }
    public string Name { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Group { get; set; }
    public string Coverages { get; set; }
    public string EffectiveDate { get; set; }
    public string TermDate { get; set; }
    public string MemberID { get; set; }
    public string IsDependent { get; set; }
    public List<UserPersonaEligibility> Dependents { get; set; } = new List<UserPersonaEligibility>();
}
