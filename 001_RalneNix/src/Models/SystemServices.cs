/*
 * Holds the home, logout, messaging, profile and splash service entries, and counts as valid once
 * Home is set.
 */
namespace RalneNix.Models;

public class SystemServices
{
    public ServiceInfo? Home { get; set; }
    public ServiceInfo? Logout { get; set; }
    public ServiceInfo? Messaging { get; set; }
    public ServiceInfo? Profile { get; set; }
    public ServiceInfo? Splash { get; set; }

    public bool IsValid { get => Home != null; }
}
