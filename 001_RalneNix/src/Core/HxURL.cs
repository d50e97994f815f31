/*
 * Builds an absolute service URL from the app's Hostname resource and a relative path, then
 * appends bc, serviceid and scidx query parameters. Each parameter is passed through
 * FormatQSIfValid with the URL built so far, so separators follow from what is already present.
 */
using System;
using RalneNix.Models;
using System.Text;
using Xamarin.Forms;

namespace RalneNix.Core
{
    class HxURL
    {
        #region Public Methods
        public static String UrlBuilder(string relativeUrl, ServiceInfo serviceInfo)
        {
            string siteId = (string)Application.Current.Resources["SiteId"];
            string serviceId = serviceInfo.ServiceId.ToString();
            string absoluteUrl = ((string)Application.Current.Resources["Hostname"] + "/" + relativeUrl);
            StringBuilder url = new StringBuilder();


            url.Append(absoluteUrl);
            // Passing the current URL skips parameters already in relativeUrl; for
            // "Hostname/page", bc=5 yields "?bc=5", then serviceid gets "&".
            url.Append(FormatQSIfValid(url.ToString(), "bc", siteId));
            url.Append(FormatQSIfValid(url.ToString(), "serviceid", serviceId));
            url.Append(FormatQSIfValid(url.ToString(), "scidx", "0"));


            return url.ToString();

        }
        #endregion

        #region Private Methods

        public static string FormatQSIfValid(string baseUrl, string paramName, string paramValue)
        {
            string queryStringValue = "";

            // The match is a plain substring test, so "xbc=" also counts as "bc=". An empty value
            // adds nothing.
            if (!baseUrl.Contains(paramName + "=") && !String.IsNullOrEmpty(paramValue))
            {
                if (baseUrl.Contains(@"?"))
                    queryStringValue = "&";
                else
                    queryStringValue = "?";

                queryStringValue += string.Format(paramName + "={0}", paramValue);
            }

            return queryStringValue;
        }
        #endregion
    }
}
