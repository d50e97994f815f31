/*
 * Base for navigation entries, with display text and overridable top-level and selectable flags.
 */
namespace RalneNix.Models;

public abstract class NavItem
{
    public string? DisplayText { get; set; }
    public virtual bool TopLevel { get; set; }
    public virtual bool Selectable { get; set; }
}
