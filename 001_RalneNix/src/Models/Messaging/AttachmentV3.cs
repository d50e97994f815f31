/*
 * Enumerations for attachment actions and combinable attachment permissions.
 */
using System;

namespace RalneNix.Models.Messaging
{
    public enum AttachmentAction
    {
        None,
        Add,
        Remove
    }

    /// <summary>
    /// Full equals Upload | Delete (1 | 2 = 3), so a Full value tests true for both flags.
    /// </summary>
    [Flags]
    public enum AttachmentPermission
    {
        None = 0,
        Upload = 1,
        Delete = 2,
        Full = 3
    }
}
