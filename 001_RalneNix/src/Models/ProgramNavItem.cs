using System.Collections.Generic;

namespace RalneNix.Models;

/// <summary>
/// Top-level menu group that cannot be selected. Setters of the overridden flags have no effect.
/// </summary>
public class ProgramNavItem : NavItem
{
    public override bool TopLevel { get => true; }
    public override bool Selectable { get => false; }
    public string? ProgramID { get; set; }
    /// <summary>
    /// If Folder and only 1 child, hide folder and just show a link to child.
    /// </summary>
    public bool HideSingleService { get; set; }
    public bool IsActive { get; set; }
    public string? MenuNav { get; set; }
    /// <summary>
    /// Order is kept as a string, so sorting on it compares text.
    /// </summary>
    public string? Order { get; set; }
    public IList<ServiceNavItem> Items { get; set; } = default!;
}
