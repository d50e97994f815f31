using RalneNix.Models;
using Xamarin.Essentials;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// Implemented by view models that can offer a call action for what they show.
    /// </summary>
    public interface ICallableViewModel
    {
        /// <summary>
        /// Retrieves the phone number that can be called.
        /// </summary>
        /// <returns>The phone number.</returns>
        string GetPrimaryPhone();
    }

    /// <summary>
    /// Implemented by view models that can be shown on a map or handed to a navigation app. The two
    /// members signal "nothing available" differently: GetPlacemark returns null, while
    /// GetFullAddress returns an empty string. Callers must check each one in its own way.
    /// </summary>
    public interface IMappableViewModel
    {
        /// <summary>
        /// Retrieves the location on a map; if there is no location information available for
        /// a given view model, null is returned.
        /// </summary>
        /// <returns>The map placemark if one can be extracted; null otherwise.</returns>
        Placemark GetPlacemark();

        /// <summary>
        /// Retrieves a full address that can be passed off to Google Maps or other navigation 
        /// services.  This is a coordinate-free location format that can be given to a map app
        /// for resolution.
        /// </summary>
        /// <returns>Valid address if one can be constructed; otherwise, empty string.</returns>
        string GetFullAddress();
    }

    /// <summary>
    /// Implemented by view models that can produce a device contact entry, for example to pass to
    /// IContactsService.
    /// </summary>
    public interface IPhoneContactViewModel
    {
        /// <summary>
        /// Builds the contact from the view model's current data.
        /// </summary>
        PhoneContact Get();
    }
}
