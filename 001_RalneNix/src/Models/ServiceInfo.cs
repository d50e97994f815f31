/*
 * Describes one service by its ids, name, URL, general and mobile status, and a map of string
 * settings.
 */
using System;
using System.Collections.Generic;

namespace RalneNix.Models;

public class ServiceInfo
{
    public enum ServiceStatusType
    {
        Active,
        InactiveInvisible,
        InactiveGrayOut,
        InactiveMessage,
    }

    public Guid ServiceId { get; set; }
    public Guid ServiceTypeId { get; set; }
    public string ServiceName { get; set; } = default!;
    public string? Url { get; set; } = default!;
    public ServiceStatusType ServiceStatus { get; set; }
    public ServiceStatusType ServiceMobileStatus { get; set; }
    /// <summary>
    /// Only the mobile status counts here; e.g. ServiceStatus Active with ServiceMobileStatus
    /// InactiveGrayOut makes IsActive false.
    /// </summary>
    public bool IsActive { get => ServiceMobileStatus == ServiceStatusType.Active; }

    public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();
}
