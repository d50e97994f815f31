/*
 * Sort order for claims lists, with Ascending as the default value zero.
 */
using Newtonsoft.Json;

namespace RalneNix.Models.Claims
{
    public enum ClaimsSortDirection
    {
        Ascending = 0,
        Descending = 1
    }
}
