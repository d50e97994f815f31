/*
 * Collects shared constants: service-type IDs that the web views compare with
 * ServiceInfo.ServiceTypeId strings, the JavaScript and CSS the web views inject to hide loading
 * text and export and print links, and the names of the message types.
 */
namespace RalneNix
{
    public class Constants
    {
        public const string LoginServiceTypeId = "50a77126-6d82-43c7-8dba-70dfc2268dcb";

        public const string LogoutServiceTypeId = "d651780c-4e6f-4e52-80cd-19487ad000a2";

        public const string HomeServiceTypeId = "631374c7-ab33-4265-ac39-bcadecbcf3c1";

        public const string RedirectServiceTypeId = "4f7e4546-698c-4b68-bc67-76fae85be5e2";

        public const string AutologinServiceTypeId = "afffc19f-9d44-4590-af0c-e028bbfc6b78";

        /// <summary>
        /// The doubled braces are string.Format escapes that become single braces in the script.
        /// The CSS is placed inside a JavaScript template literal, so a backtick or ${ in it would
        /// end or interpolate that literal.
        /// </summary>
        public const string CssInjectScriptFormat = @"(function() {{
                                                var parent = document.getElementsByTagName('head').item(0);
                                                var style = document.createElement('style');
                                                style.type = 'text/css';
                                                style.innerHTML = `{0}`;
                                                parent.appendChild(style);
                                            }})()";
        public const string WebviewGlobalCss = @"

            .cc-loading-text,

            #authResultsExportLink,
            #claimResultsExportLink,
            #eligResultsExportLink,
            #rxclaimResultsExportLink,
            a.export,
            a.resultsExportLink,
            a.print,
            a.resultsPrintLink,
            #eligResultsPrintLink,
            .printButton { visibility: hidden !important; display: none !important; }
        ";

        /// <summary>
        /// A single shared MessageTypes instance. Its fields are built with nameof, so renaming a
        /// field changes its message string.
        /// </summary>
        public static readonly MessageTypes MessageTypes = new MessageTypes();
    }
    public class MessageTypes
    {
        /// <summary>
        /// nameof yields the bare identifier, so this is "Elvinia.MenuToggle".
        /// </summary>
        public string MenuToggle = $"Elvinia.{nameof(MenuToggle)}";

        public string NavigationRefresh = $"Elvinia.{nameof(NavigationRefresh)}";

    }
}
