using System;
using System.Threading.Tasks;
using RalneNix.Models;


namespace RalneNix.Core
{
    /// <summary>
    /// Provides the Elvinia abstracted service for manipulating the device's contact book.
    /// </summary>
    public interface IContactsService
    {
        /// <summary>
        /// Adds a contact to the device's contact book if it does not already exist.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        /// <param name="provider">The provider information</param>
        /// <exception cref="InvalidOperationException">No contact is resolved using the specified information.</exception>
        Task<string> AddContact(PhoneContact provider);

        /// <summary>
        /// Determines whether a contact exists in the device's contact book with the specified first name, last name and phone number.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the contact exists; otherwise, <c>false</c>.
        /// </returns>
        /// <param name="provider">The provider information</param>
        Task<bool> ContactExists(PhoneContact provider);
    }
}
