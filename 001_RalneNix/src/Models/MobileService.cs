/*
 * Wraps a Service together with a mobile service type; the constructors build that Service from an
 * ID and a setting list, and the parameterless one uses Guid.Empty and no settings.
 */
using System;
using System.Collections.Generic;
using RalneNix.Core;

namespace RalneNix.Models;

public class MobileService
{
    public MobileService() : this(Guid.Empty, null)
    {
    }

    public MobileService(Guid serviceId, List<Setting>? settings)
    {
        Service = new Service();
        Service.ServiceID = serviceId;
        Service.Settings = settings;
    }

    public MobileServiceType ServiceType { get; set; }
    public Models.Service Service { get; set; }
    public string? Settings { get; internal set; } = default!;
}
