/*
 * Loads the page's XAML at runtime, then binds the element named "ReplySend" to its field.
 */
using RalneNix.AppShell.ViewModels;
using RalneNix.AppShell.ViewModels.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplySendPage : BaseShellPage
    {
        private void __InitComponentRuntime()
        {
            // Must run first, because the name scope that FindByName searches exists only after
            // the XAML is loaded.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::RalneNix.AppShell.Messaging.ReplySendPage));
            // Returns null if nothing is named "ReplySend".
            ReplySend = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::RalneNix.AppShell.BaseShellPage>(this, "ReplySend");
        }
    }
}
