/*
 * Exposes the app's theme colors as read-only properties, each looked up by a fixed key in the
 * application's resource dictionary. Nothing is cached: every property read repeats the lookup, so
 * a color replaced in the resources at run time shows up on the next read. All properties go
 * through one private helper, which needs Application.Current to exist and each key to hold a
 * Color value.
 */
using Xamarin.Forms;

namespace RalneNix.Core
{
    public class ColorManager
    {
        /// <summary>
        /// Keys are the camelCase form of the property name, except that WebViewBackground,
        /// PageBaseTransparency and similar entries keep their key spelled exactly as the property.
        /// </summary>
        public Color PrimaryColor => getAppSettingColor("primaryColor");
        public Color AccentColor => getAppSettingColor("accentColor");
        public Color PrimaryColorDark => getAppSettingColor("primaryColorDark");

        public Color LoginBackgroundColor => getAppSettingColor("loginBackgroundColor");
        public Color LoginForegroundColor => getAppSettingColor("loginForegroundColor");

        public Color PrimaryButtonBackgroundColor => getAppSettingColor("primaryButtonBackgroundColor");
        public Color PrimaryButtonForegroundColor => getAppSettingColor("primaryButtonForegroundColor");
        public Color PrimaryButtonBorderColor => getAppSettingColor("primaryButtonBorderColor");

        public Color SecondaryButtonBackgroundColor => getAppSettingColor("secondaryButtonBackgroundColor");
        public Color SecondaryButtonForegroundColor => getAppSettingColor("secondaryButtonForegroundColor");
        public Color SecondaryButtonBorderColor => getAppSettingColor("secondaryButtonBorderColor");

        public Color NavBarBackgroundColor => getAppSettingColor("navBarBackgroundColor");
        public Color NavBarForegroundColor => getAppSettingColor("navBarForegroundColor");

        public Color MenuHeaderBackgroundColor => getAppSettingColor("menuHeaderBackgroundColor");
        public Color MenuHeaderForegroundColor => getAppSettingColor("menuHeaderForegroundColor");
        public Color MenuBackgroundColor => getAppSettingColor("menuBackgroundColor");
        public Color MenuForegroundColor => getAppSettingColor("menuForegroundColor");

        public Color ScrimColor => getAppSettingColor("scrimColor");
        public Color WebViewBackground => getAppSettingColor("webViewBackground");
        public Color PageBaseTransparency => getAppSettingColor("pageBaseTransparency");
        public Color PageBaseBackground => getAppSettingColor("pageBaseBackground");

        public Color BasicButton => getAppSettingColor("basicButton");
        public Color IconButton => getAppSettingColor("iconButton");
        public Color BasicDivider => getAppSettingColor("basicDivider");
        public Color BasicHeadingBackground => getAppSettingColor("basicHeadingBackground");

        public Color ActivityIndicator => getAppSettingColor("activityIndicator");
        public Color ActivityIndicatorBackground => getAppSettingColor("activityIndicatorBackground");
        public Color DisabledButton => getAppSettingColor("disabledButton");

        public Color NavBarInactiveText => getAppSettingColor("navBarInactiveText");
        public Color FormErrorText => getAppSettingColor("formErrorText");

        /// <summary>
        /// The resource indexer throws if the key is absent, and the unboxing cast throws if the
        /// stored value is anything other than a Color, so a missing or mistyped resource fails at
        /// the property read rather than falling back to a default color.
        /// </summary>
        private static Color getAppSettingColor(string key)
        {
            return (Color)Application.Current.Resources[key];
        }

    }
}
