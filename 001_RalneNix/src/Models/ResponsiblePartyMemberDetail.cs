/*
 * Member listed under a responsible party, with name, ids, optional persona and birth date, group
 * and a selection flag.
 */
using System;

namespace RalneNix.Models;

public class ResponsiblePartyMemberDetail
{
    public string? firstName { get; set; }
    public string? lastName { get; set; }
    public Guid id { get; set; }
    public bool isSelected { get; set; }
    public Guid? personaId { get; set; }

    public string? memberId { get; set; }

    public DateTime? dob { get; set; }

    public string? group { get; set; }
}
