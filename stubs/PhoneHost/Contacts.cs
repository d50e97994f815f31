// Phone stand-in: the phone's contact book for the app's IContactsService (the Android head's
// ContactsService), kept as contacts.json in the host data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;

namespace PhoneHost
{
    /// <summary>The phone's contact book: contacts.json in the host data folder.</summary>
    public sealed class HostContactsService : ContactsServiceBase
    {
        public sealed record Contact(string Name, string Phone, string Street, string City, string State, string Zip);

        public static string FilePath => Path.Combine(Phone.DataDir, "contacts.json");

        public static List<Contact> Load() => File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Contact>>(File.ReadAllText(FilePath)) : new List<Contact>();

        // The Android head matches the first ten digits in the form the contact book stores: (555)-123-4567.
        static string Number(string phone) => Regex.Replace(phone ?? "", @"(\d{3})(\d{3})(\d{4})", "($1)-$2-$3");

        protected override string _AddContact(PhoneContact provider)
        {
            try
            {
                var contacts = Load();
                contacts.Add(new Contact(provider.Name, provider.Phone, provider.Address1 + " " + provider.Address2, provider.City, provider.State, provider.Zip));
                Directory.CreateDirectory(Phone.DataDir);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(contacts, new JsonSerializerOptions { WriteIndented = true }));
                Phone.Current?.Log($"contact saved: {provider.Name}, {provider.Phone}");
                return HxResources.Contacts_SuccessfullyAdded;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        protected override bool _ContactExists(PhoneContact provider)
        {
            try
            {
                return Load().Any(c => c.Name == provider.Name && Number(c.Phone) == Number(provider.Phone));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
