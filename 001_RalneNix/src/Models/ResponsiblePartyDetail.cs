using System.Collections.Generic;

namespace RalneNix.Models;

/// <summary>
/// The people a responsible party may act for, the selected one marked with isSelected.
/// </summary>
public class ResponsiblePartyDetail
{
    public List<ResponsiblePartyMemberDetail> Members { get; set; } = new List<ResponsiblePartyMemberDetail>();
}
