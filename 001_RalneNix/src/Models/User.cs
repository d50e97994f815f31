/*
 * User record whose Type is parsed from the GD_PAYOR_MEMBER_TYPE setting, with TypeString turning
 * that type into a display label; UserNav is an empty class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneNix.Models;

public class User
{
    public Guid UserID { get; set; }
    public string? UserName { get; set; }
    public string? FirstName { get; set; }
    public string? MiddleName { get; set; }
    public string? LastName { get; set; }
    public IList<Setting>? Settings { get; set; } = default!;
    public uint Status { get; set; }
    /// <summary>
    /// A null name part becomes empty, so only LastName "X" gives " X" with a leading space.
    /// </summary>
    public string FullName { get => FirstName + " " + LastName; }

    public PayorMemberType Type
    {
        get
        {
            if (this.Settings == null) return PayorMemberType.Unknown;

            var sTypeString = this.Settings.FirstOrDefault(x => x.Name == "GD_PAYOR_MEMBER_TYPE")?.Value;
            // Parsing is case-sensitive and also accepts numeric strings. A missing setting gives
            // a null string, which fails and falls back to Unknown.
            if (!Enum.TryParse<PayorMemberType>(sTypeString, out var type))
                return PayorMemberType.Unknown;

            return type;
        }
    }

    public string? TypeString
    {
        get
        {
            switch (this.Type)
            {
                case PayorMemberType.Subscriber: return "Primary subscriber";
                case PayorMemberType.Dependent: return "Dependent";
                case PayorMemberType.ResponsibleParty: return "Responsible Party";
                // Unknown and any other type give null, so callers must handle a missing label.
                default: return null;
            }
        }
    }
}

public class UserNav
{
    public UserNav()
    {
    }
}
