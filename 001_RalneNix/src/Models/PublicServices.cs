/*
 * Groups the ServiceInfo entries named Forgot, Login and Signup.
 */
namespace RalneNix.Models;

public class PublicServices
{
    public ServiceInfo Forgot { get; set; }
    public ServiceInfo Login { get; set; }
    public ServiceInfo Signup { get; set; }
}
