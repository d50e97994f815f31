/*
 * Opens the phone dialer for a number and reports failures instead of throwing them, as a
 * UserAlertMessage sent through MessagingCenter with the error subject's name as the message key.
 */
using System;

using RalneNix.AppShell.Notifications;

using Xamarin.Essentials;

using Xamarin.Forms;



namespace RalneNix.AppShell.Helpers
{
    public static class PhoneHelper
    {
        public static void TryOpenPhone(string phoneNumber, 
                                        UserAlertMessage.ErrorSubject errorSubject = UserAlertMessage.ErrorSubject.PhoneDialerError)
        {
            try
            {
                // Each exception type caught below has its own message, and any other exception
                // falls to the final catch.
                PhoneDialer.Open(phoneNumber);
            }
            catch (ArgumentNullException)
            {
                MessagingCenter.Send(new UserAlertMessage("The phone number is not valid."), errorSubject.ToString());
            }
            catch (FeatureNotSupportedException)
            {
                MessagingCenter.Send(new UserAlertMessage("Unable to call with this device."), errorSubject.ToString());
            }
            catch (Exception)
            {
                MessagingCenter.Send(new UserAlertMessage("Unable to dial number at this time."), errorSubject.ToString());
            }
        }
    }
}
