/*
 * Xamarin.Forms control that shows a call button only when its bound source has a non-empty
 * primary phone number, and dials that number when tapped. A change to CallableSource runs
 * OnSourceChange, which sets ButtonContainer's visibility from IsCallable and binds a new
 * CallCommand to CallPhone. CallPhone records an analytics event, then hands the number to
 * PhoneHelper with a dialer error subject.
 */
using System;
using System.Windows.Input;
using RalneNix.AppShell.Notifications;
using RalneNix.AppShell.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.AppShell.Helpers;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;

namespace RalneNix.AppShell.Components
{
    #pragma warning disable CC0021
    #region Xaml references
    [XamlCompilation(XamlCompilationOptions.Compile)]
    #endregion
    public partial class CallButton : StackLayout
    {
        #region Bindable Properties
        /// <summary>
        /// Visibility and the command are refreshed in OnSourceChange, because a binding sets the
        /// value directly and skips the CLR setter below.
        /// </summary>
        public static readonly BindableProperty CallableSourceProperty = BindableProperty.Create(
                propertyName: nameof(CallableSource),
                returnType: typeof(ICallableViewModel),
                declaringType: typeof(CallButton),
                defaultValue: default(ICallableViewModel),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnSourceChange);

        #endregion
        #region Bindable Fields
        private ICommand _CallCommand;
        #endregion
        #region Accessors

        public ICallableViewModel CallableSource
        {
            // The getter is private, so only the control itself reads the source.
            private get { return (ICallableViewModel)GetValue(CallableSourceProperty); }
            set
            {
                if (object.Equals(CallableSource, value)) { return; }
                SetValue(CallableSourceProperty, value);
                OnPropertyChanged(nameof(IsCallable));
                OnPropertyChanged(nameof(CallableSource));
            }
        }

        /// <summary>
        /// A null source or a null or empty number gives false.
        /// </summary>
        public bool IsCallable => !string.IsNullOrEmpty(CallableSource?.GetPrimaryPhone());

        public ICommand CallCommand
        {
            get
            {
                return _CallCommand;
            }
            set
            {
                if (object.Equals(_CallCommand, value)) { return; }
                _CallCommand = value;
                // The caller's member name, CallCommand, is raised so XAML bindings pick up the
                // new command.
                OnPropertyChanged();
            }
        }
        #endregion
        #region Constructor
        public CallButton()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        private void CallPhone()
        {
            Analytics.TrackEvent("App.Phone.Call");

            // The number is read again at tap time; a null source passes null.
            PhoneHelper.TryOpenPhone(this.CallableSource?.GetPrimaryPhone(), UserAlertMessage.ErrorSubject.PhoneDialerError);
        }

        private static void OnSourceChange(BindableObject source, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;

            var button = (CallButton)source;
            // Visibility is set only here, so a phone change inside the same source object leaves
            // it unchanged.
            button.ButtonContainer.IsVisible = button.IsCallable;
            button.CallCommand = new Command(button.CallPhone);
        }
        #endregion
}
    #pragma warning restore CC0021
}
