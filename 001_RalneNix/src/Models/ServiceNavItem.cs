/*
 * Navigation entry for a single service that is always selectable. It carries service, org and
 * type ids, display order, URL, target, a disabled flag and integer status and mobile status
 * values.
 */
namespace RalneNix.Models;

public class ServiceNavItem : NavItem
{
    public enum NavSubItemStatus
    {
        Normal,
        Disabled
    }

    public override bool Selectable { get => true; }
    public bool Disabled { get; set; }
    public bool IsActive { get; set; }
    public string? MenuNav { get; set; }
    public string? Order { get; set; }
    public string? OrgID { get; set; }
    public string? ServiceID { get; set; }
    public string? ServiceTypeID { get; set; }
    public int Status { get; set; }
    public int MobileStatus { get; set; }
    public string? Target { get; set; }
    public string? Url { get; set; }
}
