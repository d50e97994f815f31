/*
 * Kinds of settings links: Account to Logout take 0 to 4, and Custom is fixed at 8.
 */
namespace RalneNix.AppShell.ViewModels.Settings
{
    public enum SettingsLinkType
    {
        Account,
        Security,
        Member,
        Contact,
        Logout,
        Custom = 8
    }
}
