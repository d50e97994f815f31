using System;
using System.Threading.Tasks;
using RalneNix.Models;
using RalneNix.Properties;
using Xamarin.Essentials;

namespace RalneNix.Core
{
    /// <summary>
    /// The shared part of the platform contact services: asks for the contacts permissions and runs
    /// the platform's contact-book work off the calling thread. A platform derives from it and
    /// writes only <see cref="_AddContact"/> and <see cref="_ContactExists"/>.
    /// </summary>
    public abstract class ContactsServiceBase : IContactsService
    {
        /// <summary>
        /// Saves the contact in the device's contact book; returns the text to show the user.
        /// </summary>
        protected abstract string _AddContact(PhoneContact provider);

        /// <summary>
        /// Whether the device's contact book holds the contact.
        /// </summary>
        protected abstract bool _ContactExists(PhoneContact provider);

        public async Task<string> AddContact(PhoneContact provider)
        {
            if (provider == null)
            {
                throw new InvalidOperationException("No contact is resolved using the specified information.");
            }

            // The user is asked for the permission the first time; a refusal is reported, not thrown.
            if (await Permissions.CheckStatusAsync<Permissions.ContactsWrite>() != PermissionStatus.Granted
                && await Permissions.RequestAsync<Permissions.ContactsWrite>() != PermissionStatus.Granted)
            {
                return HxResources.Contacts_NotAuthorized;
            }

            if (await ContactExists(provider))
            {
                return HxResources.Contacts_SuccessfullyAdded;
            }

            return await Task.Run(() => _AddContact(provider));
        }

        public async Task<bool> ContactExists(PhoneContact provider)
        {
            // Only checked, never asked for: this runs when a page shows, not on a user's tap.
            if (provider == null || await Permissions.CheckStatusAsync<Permissions.ContactsRead>() != PermissionStatus.Granted)
            {
                return false;
            }

            return await Task.Run(() => _ContactExists(provider));
        }
    }
}
