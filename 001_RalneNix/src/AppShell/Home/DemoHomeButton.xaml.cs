/*
 * Image button that, when clicked, navigates to the route held in its bindable Route property
 * through the shell navigation service. That service is resolved from DependencyService in the
 * constructor, before the XAML is loaded.
 */
using RalneNix.AppShell.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoHomeButton : ImageButton
    {
        public static readonly BindableProperty RouteProperty = BindableProperty.Create(nameof(Route), typeof(string), typeof(DemoHomeButton), defaultBindingMode: BindingMode.TwoWay);

        private readonly IShellNavigationService _navigationService;

        public string Route
        {
            get { return (string)GetValue(RouteProperty); }
            set
            {
                // An ordinal match with the current value returns early, which avoids a redundant
                // SetValue and a second change notification.
                if (string.Equals(Route, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(RouteProperty, value);
                OnPropertyChanged(nameof(Route));
            }
        }

        public DemoHomeButton()
        {
            _navigationService = DependencyService.Get<IShellNavigationService>();
            InitializeComponent();
        }

        void OnClicked(object btn, EventArgs e)
        {
            BackgroundColor = new Xamarin.Forms.Color(255, 255, 255);
            // The navigation task is not awaited, so the handler returns before navigation
            // finishes.
            _navigationService.GoToPageAsync(Route);
        }
    }
}
