// Stand-in for the XF.Material package (Material Design controls and dialogs for Xamarin.Forms):
// Material.Init checks the application and that the named configuration resource exists (the
// stand-in draws nothing, so the configuration itself is not read).
using System;
using Xamarin.Forms;

namespace XF.Material.Forms
{
    public static class Material
    {
        public static void Init(Application app, string configurationResourceKey)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            if (!string.IsNullOrEmpty(configurationResourceKey)
                && !app.Resources.TryGetValue(configurationResourceKey, out _))
            {
                Console.Error.WriteLine($"[material] no resource \"{configurationResourceKey}\"; default look used");
            }
        }
    }
}
