// Part of the stand-in for the XF.Material package: MaterialDialog. Alerts and text input go through
// the main page's DisplayAlert/DisplayPromptAsync, which Xamarin.Forms hands to the platform (here
// the host) through MessagingCenter. A snackbar is printed ("[snackbar] ...") and announced by the
// SnackbarShown event; it lasts its duration, and one that stays until its action is pressed
// (duration -1) is asked as an alert with that action as its button.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs.Configurations;

namespace XF.Material.Forms.UI.Dialogs
{
    public class SnackbarEventArgs : EventArgs
    {
        public SnackbarEventArgs(string message, string actionText, int msDuration)
        {
            Message = message;
            ActionText = actionText;
            MsDuration = msDuration;
        }

        public string Message { get; }

        public string ActionText { get; }

        public int MsDuration { get; }
    }

    public sealed class MaterialDialog
    {
        public const int DurationLong = 2750;
        public const int DurationIndefinite = -1;

        private MaterialDialog()
        {
        }

        public static MaterialDialog Instance { get; } = new MaterialDialog();

        public static event EventHandler<SnackbarEventArgs> SnackbarShown;

        public Task AlertAsync(string message, string title, string acknowledgementText)
        {
            return DialogPage().DisplayAlert(title, message, acknowledgementText ?? "Ok");
        }

        /// <summary>Gives the text entered, or null when the dialog is dismissed.</summary>
        public Task<string> InputAsync(string title = null,
                                       string message = null,
                                       string inputPlaceholder = "Enter input",
                                       string confirmingText = "Ok",
                                       string dismissiveText = "Cancel",
                                       MaterialInputDialogConfiguration configuration = null)
        {
            Keyboard keyboard;
            switch (configuration?.InputType ?? MaterialTextFieldInputType.Default)
            {
                case MaterialTextFieldInputType.Email:
                    keyboard = Keyboard.Email;
                    break;
                case MaterialTextFieldInputType.Telephone:
                    keyboard = Keyboard.Telephone;
                    break;
                default:
                    keyboard = Keyboard.Default;
                    break;
            }

            return DialogPage().DisplayPromptAsync(title, message, confirmingText, dismissiveText, inputPlaceholder, -1, keyboard, "");
        }

        public async Task SnackbarAsync(string message, int msDuration = DurationLong)
        {
            Announce(message, null, msDuration);
            if (msDuration > 0)
            {
                await Task.Delay(msDuration);
            }
        }

        /// <summary>Gives true when the action was pressed, false when the snackbar timed out.</summary>
        public async Task<bool> SnackbarAsync(string message, string actionButtonText, int msDuration = DurationLong)
        {
            Announce(message, actionButtonText, msDuration);
            if (msDuration < 0)
            {
                await DialogPage().DisplayAlert(null, message, actionButtonText ?? "Ok");
                return true;
            }

            await Task.Delay(msDuration);
            return false;
        }

        private static void Announce(string message, string actionText, int msDuration)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var action = string.IsNullOrEmpty(actionText) ? "" : $" [{actionText}]";
            Console.WriteLine($"[snackbar] {message}{action}");
            SnackbarShown?.Invoke(Instance, new SnackbarEventArgs(message, actionText, msDuration));
        }

        private static Page DialogPage()
        {
            return Application.Current?.MainPage
                   ?? throw new InvalidOperationException("A dialog needs Application.Current.MainPage.");
        }
    }
}
