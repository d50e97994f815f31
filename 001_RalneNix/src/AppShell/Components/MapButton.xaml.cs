/*
 * A Xamarin.Forms control that turns a bound mappable view model into a command which logs an
 * analytics event and asks MapHelper to open a map for it. Binding a new source runs
 * OnSourceChange, which builds that command, and the command reads the current source only when it
 * runs.
 */
using System.Windows.Input;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Notifications;
using RalneNix.AppShell.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapButton : StackLayout
    {
        /// <summary>
        /// Each change of the bound value runs OnSourceChange; the default is null and binding is
        /// one-way.
        /// </summary>
        public static readonly BindableProperty MappableSourceProperty =
            BindableProperty.Create(
                nameof(MappableSource),
                typeof(IMappableViewModel),
                typeof(MapButton),      
                null,
                BindingMode.OneWay,
                null,
                OnSourceChange);

        private ICommand _mapCommand;

        public IMappableViewModel MappableSource
        {
            private get => (IMappableViewModel) GetValue(MappableSourceProperty);
            set
            {
                // Equals also covers null, so setting the same value again skips SetValue and the
                // change notification.
                if (Equals(MappableSource, value))
                {
                    return;
                }

                SetValue(MappableSourceProperty, value);
                OnPropertyChanged(nameof(MappableSource));
            }
        }

        public ICommand MapCommand
        {
            get => _mapCommand;
            set
            {
                if (Equals(_mapCommand, value))
                {
                    return;
                }

                _mapCommand = value;
                OnPropertyChanged();
            }
        }


        public MapButton()
        {
            InitializeComponent();
        }

        private static void OnSourceChange(BindableObject source, object oldValue, object newValue)
        {
            // This compares references, so MapCommand stays null until a source other than the
            // default null is set.
            if (oldValue == newValue)
            {
                return;
            }

            MapButton button = (MapButton) source;
            // A new Command is made on every change of the source.
            button.MapCommand = new Command(button.OpenMap);
        }

        private void OpenMap()
        {
            Analytics.TrackEvent("App.Map.Open", null);
            // The result of TryOpenMap is not used here; MapError is passed as the error subject.
            MapHelper.TryOpenMap(MappableSource, UserAlertMessage.ErrorSubject.MapError);
        }
    }
}
