/*
 * Request body holding a single optional options string for an ID card link.
 */
namespace RalneNix.Models;

public class IDCardLinkRequest
{
    public string? options { get; set; }
}
