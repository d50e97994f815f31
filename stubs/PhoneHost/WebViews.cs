// Phone stand-in: the Android web-view renderers of 002_RalneNixDroid/src/ViewRenderers (CookieWebView, LoginWebView,
// LoginStepsWebView, RedirectWebView). Each such web view on screen gets a browser that loads its pages from the
// server over HTTPS with the phone's cookie store (HostCookieService), follows redirects, and runs the renderer's
// steps (link check, page started, page finished, error) the way Android's WebViewClient calls them. The page shows
// as its title, texts, links and form; `web N url` follows a link, `web N submit name=value&...` sends the form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Views;
using Xamarin.Forms;

namespace PhoneHost
{
    public sealed partial class Phone
    {
        const string LoginServiceTypeId = "50a77126-6d82-43c7-8dba-70dfc2268dcb";
        const string LogoutServiceTypeId = "d651780c-4e6f-4e52-80cd-19487ad000a2";

        enum WebState { InitialPageLoading, PageLoaded, LoggingIn, Loading, Error }

        /// <summary>The platform side of one web view: the page it shows and its renderer's steps.</summary>
        sealed class Browser
        {
            public string Url;
            public string Html;
            /// <summary>The pages of the page's iframes, by src.</summary>
            public readonly Dictionary<string, string> Frames = new Dictionary<string, string>();
            public readonly List<string> History = new List<string>();
            public WebState State;
            /// <summary>ShouldOverrideUrlLoading: true keeps the view from loading the URL.</summary>
            public Func<string, bool> Override = url => false;
            public Action<string> Started = url => { };
            public Action<string> Finished = url => { };
            public Action Failed = () => { };
        }

        readonly ConditionalWeakTable<WebView, Browser> browsers = new ConditionalWeakTable<WebView, Browser>();

        static string Hostname => (string)Application.Current.Resources["Hostname"];

        static WebNavigatingEventArgs Navigating(string url) => new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);

        static WebNavigatedEventArgs Navigated(string url) => new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success);

        /// <summary>Creates the renderer of each app web view on the page that has none yet (as Android does when the view is first laid out).</summary>
        void AttachWebViews(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                AttachWebViews(child);
            }
            if (element is WebView view && !browsers.TryGetValue(view, out _) && Renderer(view) is Browser browser)
            {
                browsers.Add(view, browser);
                view.GoBackRequested += (s, e) => GoBack(browser);
            }
        }

        Browser Renderer(WebView view)
        {
            var b = new Browser();
            IWebViewController controller = view;
            switch (view)
            {
                case CookieWebView web:
                    b.Override = url =>
                    {
                        controller.SendNavigating(Navigating(url));
                        var serviceInfo = web.GetServiceInfo(url);
                        if (serviceInfo == null)
                        {
                            return true;
                        }
                        if (serviceInfo.ServiceTypeId.ToString() == LogoutServiceTypeId)
                        {
                            web.PushPage(serviceInfo);
                            return true;
                        }
                        if (b.State == WebState.InitialPageLoading)
                        {
                            if (web.ServiceInfo.ServiceId != serviceInfo.ServiceId)
                            {
                                web.ServiceInfo = serviceInfo;
                            }
                            return false;
                        }
                        if (b.State == WebState.PageLoaded)
                        {
                            if (serviceInfo.ServiceId == web.ServiceInfo.ServiceId || url.Contains("/Utils/SFile.ashx"))
                            {
                                return false;
                            }
                            if (serviceInfo.ServiceId == Guid.Empty)
                            {
                                Say("browser: opens " + url);
                                controller.SendNavigated(Navigated(url));
                                return true;
                            }
                            if (web.ServiceInfo.ServiceTypeId == web.PublicServices.Signup.ServiceTypeId && serviceInfo.ServiceTypeId == web.PublicServices.Login.ServiceTypeId)
                            {
                                b.State = WebState.LoggingIn;
                                var host = new Uri(Hostname);
                                web.Cookies.SetCookies(host, HostCookieService.Cookies.GetCookieHeader(host).Replace(';', ','));
                                web.TryLogin();
                                return true;
                            }
                            web.PushPage(serviceInfo);
                            controller.SendNavigated(Navigated(url));
                            return true;
                        }
                        // LoggingIn or Error: the link is not loaded, as the renderer does.
                        return true;
                    };
                    b.Started = url => controller.SendNavigating(Navigating(url));
                    b.Finished = url =>
                    {
                        if (b.State == WebState.LoggingIn)
                        {
                            return;
                        }
                        if (!web.HasError)
                        {
                            controller.SendNavigated(Navigated(url));
                            web.OnLoaded();
                        }
                        b.State = WebState.PageLoaded;
                    };
                    b.Failed = () =>
                    {
                        b.State = WebState.Error;
                        web.OnRequestError();
                    };
                    SeedCookies(web.Cookies, true);
                    Start(b, web.ServiceInfo.Url);
                    return b;

                case LoginWebView web:
                    b.Override = url =>
                    {
                        if (url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
                        {
                            Say("dialer: " + url);
                            return true;
                        }
                        b.State = WebState.Loading;
                        controller.SendNavigating(Navigating(url));
                        return false;
                    };
                    b.Finished = url =>
                    {
                        if (web.HasError)
                        {
                            return;
                        }
                        controller.CanGoBack = b.History.Count > 1;
                        b.State = WebState.PageLoaded;
                        // The session cookies the sign-in page set, copied into the view's container.
                        var host = new Uri(Hostname);
                        var cookies = HostCookieService.Cookies.GetCookies(host);
                        if (cookies["sid"] != null && cookies["skey"] != null)
                        {
                            web.Cookies.Add(host, new Cookie("sid", cookies["sid"].Value));
                            web.Cookies.Add(host, new Cookie("skey", cookies["skey"].Value));
                        }
                        web.CurrentUrl = url;
                        // The page's script reports the load 250 ms later, unless another load has begun.
                        Task.Delay(250).ContinueWith(t => Main.Post(() =>
                        {
                            if (b.State == WebState.PageLoaded)
                            {
                                controller.SendNavigated(Navigated(""));
                            }
                        }));
                    };
                    b.Failed = web.OnRequestError;
                    Start(b, web.SSOUrl);
                    controller.SendNavigating(Navigating(web.SSOUrl));
                    return b;

                case LoginStepsWebView web:
                    b.Override = url =>
                    {
                        controller.SendNavigating(Navigating(url));
                        var serviceInfo = web.GetServiceInfo(url);
                        if (serviceInfo == null)
                        {
                            return true;
                        }
                        if (serviceInfo.ServiceTypeId.ToString() != LoginServiceTypeId)
                        {
                            web.FinishLogin();
                            return true;
                        }
                        return false;
                    };
                    b.Started = url => controller.SendNavigating(Navigating(url));
                    b.Finished = url =>
                    {
                        if (b.State != WebState.LoggingIn)
                        {
                            b.State = WebState.PageLoaded;
                            web.OnLoaded();
                        }
                    };
                    b.Failed = () =>
                    {
                        b.State = WebState.Error;
                        web.OnRequestError();
                    };
                    SeedCookies(web.Cookies, false);
                    web.ImplementationLoadMethod += () => Start(b, web.GetLoginStepsUrl());
                    return b;

                case RedirectWebView web:
                    b.Override = url =>
                    {
                        if (url.StartsWith(Hostname))
                        {
                            var serviceInfo = web.GetServiceInfo(url);
                            if (!serviceInfo.ServiceId.Equals(Guid.Empty))
                            {
                                web.SetRootServicePage(serviceInfo);
                                return true;
                            }
                        }
                        return false;
                    };
                    b.Failed = web.OnRequestError;
                    SeedCookies(web.Cookies, true);
                    Start(b, web.GetFrameUrl());
                    return b;
            }
            return null;
        }

        /// <summary>The view's cookies for the app's host (and the login's custom cookies) into the phone's store, before the first load.</summary>
        static void SeedCookies(CookieContainer container, bool custom)
        {
            var host = new Uri(Hostname);
            var cookies = container.GetCookies(host);
            if (custom)
            {
                CookieHelper.AddCustomCookies(ref cookies);
            }
            foreach (Cookie cookie in cookies)
            {
                HostCookieService.Cookies.Add(new Cookie(cookie.Name, cookie.Value, "/", string.IsNullOrEmpty(cookie.Domain) ? host.Host : cookie.Domain));
            }
        }

        void Start(Browser b, string url) => Main.Post(() => Navigate(b, url, null, false));

        void GoBack(Browser b)
        {
            if (b.History.Count > 1)
            {
                b.History.RemoveAt(b.History.Count - 1);
                var url = b.History[b.History.Count - 1];
                b.History.RemoveAt(b.History.Count - 1);
                Navigate(b, url, null, false);
            }
        }

        /// <summary>Loads a page: a link goes through the renderer's check first, each redirect too; a form is posted.</summary>
        async void Navigate(Browser b, string url, string form, bool link)
        {
            try
            {
                if (link && b.Override(url))
                {
                    return;
                }
                b.Started(url);
                // After ten redirects the loop ends without calling Finished or Failed, so the
                // view is left as loading. Android's web view instead stops a redirect loop and
                // reports an error to its client.
                for (var hop = 0; hop < 10; hop++)
                {
                    HttpResponseMessage response;
                    try
                    {
                        response = await Send(url, form);
                    }
                    catch (HttpRequestException e)
                    {
                        Say($"web view: {url} did not load ({e.Message})");
                        b.Failed();
                        return;
                    }
                    if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && response.Headers.Location != null)
                    {
                        url = new Uri(new Uri(url), response.Headers.Location).ToString();
                        // Every redirect drops the form and is followed as a GET. A browser
                        // repeats the POST with its body on a 307 or 308 redirect.
                        form = null;
                        if (b.Override(url))
                        {
                            return;
                        }
                        continue;
                    }
                    b.Url = url;
                    b.Html = await response.Content.ReadAsStringAsync();
                    b.History.Add(url);
                    b.Frames.Clear();
                    // Only the iframes of the top page are fetched, one level deep. A browser also
                    // loads frames nested inside those frames.
                    foreach (var src in Regex.Matches(b.Html, @"<iframe\b[^>]*>", RegexOptions.IgnoreCase).Select(m => Attribute(m.Value, "src")).Where(src => src != null))
                    {
                        try
                        {
                            b.Frames[src] = await (await Send(new Uri(new Uri(url), src).ToString(), null)).Content.ReadAsStringAsync();
                        }
                        catch (HttpRequestException e)
                        {
                            Say($"web view: the frame {src} did not load ({e.Message})");
                            b.Failed();
                            return;
                        }
                    }
                    b.Finished(url);
                    return;
                }
            }
            catch (Exception e)
            {
                Crash(e);
            }
        }

        /// <summary>One request with the phone's cookies; the cookies it sets go into the store.</summary>
        static async Task<HttpResponseMessage> Send(string url, string form)
        {
            var uri = new Uri(url);
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
            var cookies = HostCookieService.Cookies.GetCookieHeader(uri);
            if (cookies.Length > 0)
            {
                request.Headers.Add("Cookie", cookies);
            }
            if (form != null)
            {
                request.Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
            }
            var response = await client.SendAsync(request);
            foreach (var setCookie in response.Headers.TryGetValues("Set-Cookie", out var values) ? values : Enumerable.Empty<string>())
            {
                HostCookieService.Cookies.SetCookies(uri, setCookie);
            }
            await response.Content.LoadIntoBufferAsync();
            return response;
        }

        /// <summary>`web N url` follows a link of the page; `web N submit name=value&...` sends its form with its hidden fields.</summary>
        string WebCommand(Browser b, string rest)
        {
            if (b.Url == null)
            {
                return "the web view has no page yet";
            }
            if (!rest.StartsWith("submit", StringComparison.OrdinalIgnoreCase))
            {
                Navigate(b, new Uri(new Uri(b.Url), rest.Trim()).ToString(), null, true);
                return null;
            }
            // Only the first form of the page is sent, with its hidden inputs and the typed pairs.
            // A browser submits the form that was used, and it also sends the current values of
            // that form's other named fields, such as text inputs with a default value.
            var formTag = Regex.Match(b.Html ?? "", @"<form\b([^>]*)>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!formTag.Success)
            {
                return "the page has no form";
            }
            var action = Attribute(formTag.Groups[1].Value, "action");
            var fields = Regex.Matches(formTag.Groups[2].Value, @"<input\b[^>]*>", RegexOptions.IgnoreCase).Select(m => m.Value)
                .Where(i => Attribute(i, "type") == "hidden").Select(i => $"{WebUtility.UrlEncode(Attribute(i, "name"))}={WebUtility.UrlEncode(Attribute(i, "value"))}");
            var typed = rest.Substring("submit".Length).Trim();
            Navigate(b, new Uri(new Uri(b.Url), string.IsNullOrEmpty(action) ? b.Url : action).ToString(), string.Join("&", fields.Append(typed).Where(f => f.Length > 0)), false);
            return null;
        }

        static string Attribute(string tag, string name)
        {
            // Only double-quoted attribute values are found here. HTML also allows single-quoted
            // and unquoted values, which a browser reads but for which this returns null.
            var m = Regex.Match(tag, $@"\b{name}\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>The page as text lines: its heading, paragraphs, links, frames and form fields.</summary>
        static IEnumerable<string> PageLines(string html, Dictionary<string, string> frames)
        {
            string Text(string s) => WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]+>", " ")).Trim();
            // Head, script and style elements are removed and never run, so nothing that a page's
            // script would do happens here. Android's web view runs those scripts when JavaScript
            // is enabled.
            var body = Regex.Replace(html ?? "", @"<(head|script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            foreach (Match m in Regex.Matches(body, @"<(h1|h2|p|li|label|button)\b[^>]*>(.*?)</\1>|<iframe\b[^>]*>|<input\b[^>]*>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var tag = m.Groups[1].Value.ToLowerInvariant();
                if (m.Value.StartsWith("<iframe", StringComparison.OrdinalIgnoreCase))
                {
                    var src = Attribute(m.Value, "src");
                    yield return "frame: " + src;
                    foreach (var line in src != null && frames.TryGetValue(src, out var frame) ? PageLines(frame, frames) : Enumerable.Empty<string>())
                    {
                        yield return "  " + line;
                    }
                }
                else if (m.Value.StartsWith("<input", StringComparison.OrdinalIgnoreCase))
                {
                    if (Attribute(m.Value, "type") != "hidden")
                    {
                        yield return $"field: {Attribute(m.Value, "name")}";
                    }
                }
                else if (tag == "button")
                {
                    yield return $"button: {Text(m.Groups[2].Value)}  (web N submit name=value&...)";
                }
                else if (tag == "label")
                {
                    yield return Text(Regex.Replace(m.Groups[2].Value, @"<input\b[^>]*>", i => $"[{Attribute(i.Value, "name")}]"));
                }
                else
                {
                    var links = Regex.Matches(m.Groups[2].Value, @"<a\b[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    var text = Text(Regex.Replace(m.Groups[2].Value, @"<a\b[^>]*>(.*?)</a>", a => "", RegexOptions.Singleline | RegexOptions.IgnoreCase).Replace("|", ""));
                    if (text.Length > 0)
                    {
                        yield return text;
                    }
                    foreach (Match a in links)
                    {
                        yield return $"link: {Text(a.Groups[1].Value)} -> {Attribute(a.Value, "href")}";
                    }
                }
            }
        }
    }
}
