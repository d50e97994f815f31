/*
 * Formats cookies as a JavaScript cookie assignment or as a request header fragment, and adds the
 * session's login-supplied custom cookies to a collection.
 */
using System.Net;

namespace RalneNix.Core
{
    public static class CookieHelper
    {
        public static string CookieScriptString(Cookie cookie)
        {
            // The script always marks the cookie Secure and sets Path to "/" whatever the cookie's
            // own Path is; only Domain comes from the cookie.
            return "document.cookie = '" + cookie.Name + "=" + cookie.Value + "; Secure; Domain=" + cookie.Domain + "; Path=/';";
        }

        public static string CookieHeaderString(Cookie cookie)
        {
            return cookie.Name + "=" + cookie.Value + ";";
        }

        public static void AddCustomCookies(ref CookieCollection cookies)
        {
            var connectionInfo = HxContext.Current.ApiManagerConnectionInfo;

            // If any link of the connection-info chain is null, the collection is left untouched.
            if (connectionInfo != null && connectionInfo.LoginResult != null && connectionInfo.LoginResult.CustomCookies != null)
            {
                connectionInfo.LoginResult.CustomCookies.ForEach(cookies.Add);
            }

        }
    }
}
