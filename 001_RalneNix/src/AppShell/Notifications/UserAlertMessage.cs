/*
 * Carries one alert message string that is set only in the constructor, and defines an enum of two
 * error subjects.
 */
namespace RalneNix.AppShell.Notifications
{
    public class UserAlertMessage
    {
        public enum ErrorSubject
        {
            PhoneDialerError,
            MapError
        }

        public string Message { get; }

        public UserAlertMessage(string message)
        {
            Message = message;
        }
    }
}
