[assembly: Xamarin.Forms.Dependency(typeof(RalneNix.AppShell.Services.TabManager))]
