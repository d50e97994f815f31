/*
 * Handles downloads started inside a WebView renderer. PDFs are shown in the bundled pdf.js viewer
 * page, and any other type produces a toast. A remote PDF is first downloaded to a temp file using
 * the WebView's cookies for its host, and the completion handler then opens that local file; a
 * path already under the app cache directory opens directly.
 */
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Android.Widget;
using Android.App;

namespace RalneNix.Droid.ViewRenderers
{
    public class WebViewDownloadListener : Java.Lang.Object, IDownloadListener
    {
        private const string pdfJsViewerUrl = "file:///android_asset/pdfjs/web/viewer.html";

        private WebViewRenderer renderer;

        public WebViewDownloadListener(WebViewRenderer renderer)
        {
            this.renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));

        }

        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            HandleDownload(url, mimetype);
        }



        public void HandleDownload(string url, string mimetype)
        {
            // The comparison ignores case, so "Application/PDF" also matches.
            if (mimetype.ToLower() == "application/pdf")
            {
                LoadPdf(url);
            }
            else
            {
                Toast.MakeText(renderer.Context, "Unable to load document", ToastLength.Long).Show();
            }
        }

        private void LoadPdf(string srcPath)
        {
            if (renderer.Element == null)
                return;

            // Files already inside the app cache are not downloaded again.
            if (!srcPath.StartsWith(renderer.Context.CacheDir.ToString()))
            {
                // GetTempFileName creates an empty file and returns its path; that path is both
                // the download target and the user state read back on completion.
                var localPath = Path.GetTempFileName();
                using (var client = new WebClient())
                {
                    Toast.MakeText(renderer.Context, "Downloading document...", ToastLength.Long).Show();
                    var cookieHeader = GetCookieHeaderString(srcPath);
                    // The WebView session cookies are forwarded so the download is authenticated
                    // like the page that started it.
                    client.Headers.Add(cookieHeader);

                    client.DownloadFileCompleted += LocalDownloadComplete;
                    client.DownloadFileAsync(new System.Uri(srcPath), localPath, localPath);
                }
            }
            else
            {
                LoadLocalPdf(srcPath);
            }

        }

        private string GetCookieHeaderString(string url)
        {
            var uri = new System.Uri(url);
            // Only the scheme and host are kept, so the port and path are dropped when cookies are
            // looked up.
            var serviceUrl = uri.Scheme + "://" + uri.Host;
            var cookieManager = Android.Webkit.CookieManager.Instance;
            var cookie = cookieManager.GetCookie(serviceUrl);
            // When the store has no cookies for the host, the header value is empty.
            return "Cookie: " + cookie;

        }

        private void LoadLocalPdf(string localPath)
        {
            // The local path is URL-encoded into the viewer's file query parameter.
            var viewerUrl = pdfJsViewerUrl + "?file=" + System.Net.WebUtility.UrlEncode(localPath);
            // The viewer is a file URL page that must read another local file, so both file-access
            // settings are enabled first.
            renderer.Control.Settings.AllowFileAccessFromFileURLs = true;
            renderer.Control.Settings.AllowFileAccess = true;
            renderer.Control.LoadUrl(viewerUrl);

        }

        private void LocalDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download only shows a toast, and the temp file is left where
            // it is.
            if (e.Error != null || e.Cancelled)
            {
                Toast.MakeText(renderer.Context, "Unable to load document", ToastLength.Long).Show();
                return;
            }
            LoadLocalPdf(e.UserState as string);

        }
    }
}
