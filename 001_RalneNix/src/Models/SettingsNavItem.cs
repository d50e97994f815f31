/*
 * Navigation entry for settings that is always top-level and selectable.
 */
namespace RalneNix.Models;

class SettingsNavItem : NavItem
{
    public override bool Selectable { get => true; }
    public override bool TopLevel { get => true; }
}
