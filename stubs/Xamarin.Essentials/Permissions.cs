// Part of the stand-in for the Xamarin.Essentials package: the app's permissions. A permission is
// granted unless RALNENIX_DENIED_PERMISSIONS names it (a comma list of the permission class names,
// e.g. "ContactsWrite,ContactsRead"); a request answers as the user's earlier choice did.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                var denied = (Environment.GetEnvironmentVariable("RALNENIX_DENIED_PERMISSIONS") ?? "")
                    .Split(',')
                    .Any(name => string.Equals(name.Trim(), GetType().Name, StringComparison.OrdinalIgnoreCase));
                return Task.FromResult(denied ? PermissionStatus.Denied : PermissionStatus.Granted);
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                return CheckStatusAsync();
            }
        }

        public class ContactsRead : BasePermission
        {
        }

        public class ContactsWrite : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }
    }
}
