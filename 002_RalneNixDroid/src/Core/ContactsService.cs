/*
 * Adds a phone contact to the Android contacts provider, and checks whether a contact with the
 * same phone number and name already exists. The add path queues four inserts: one raw contact,
 * then name, phone and postal data rows that point back to it. All four are applied as one batch,
 * and the method returns a status message rather than throwing. The existence check queries phone
 * data rows and treats any failure as "not found".
 */
using System;
using Android.Content;
using Android.Database;
using Android.Provider;
using Android.Runtime;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using Java.Lang;
using Xamarin.Forms;
using Exception = System.Exception;

[assembly: Dependency(typeof(RalneNix.Droid.Core.ContactsService))]
namespace RalneNix.Droid.Core
{
    /// <summary>
    /// Android implementation of the shared contacts service, registered with the Xamarin.Forms
    /// DependencyService by the assembly attribute above.
    /// </summary>
    public class ContactsService : ContactsServiceBase
    {
        private Context AppContext => Android.App.Application.Context;

        protected override string _AddContact(PhoneContact provider)
        {
            // Starts as the error text; it is replaced only when the batch returns results or
            // throws.
            var message = HxResources.Contacts_Error;
            var ops = new System.Collections.Generic.List<ContentProviderOperation>();

            // This insert must stay first in the list, because each data row below back-references
            // result index 0 to get the new raw contact id.
            ContentProviderOperation.Builder builder = ContentProviderOperation.NewInsert(ContactsContract.RawContacts.ContentUri);
            // Null account type and name create the raw contact without a sync account.
            builder.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountType, null);
            builder.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountName, null);
            ops.Add(builder.Build());

            //Name
            builder = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            // Links this row to the id produced by operation 0, the raw contact insert.
            builder.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            builder.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.StructuredName.ContentItemType);
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredName.DisplayName, provider.Name);
            ops.Add(builder.Build());

            //Number
            builder = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            builder.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            builder.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
            builder.WithValue(ContactsContract.CommonDataKinds.Phone.Number, provider.Phone);
            builder.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.TypeCustom);
            builder.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
            ops.Add(builder.Build());

            //Address
            builder = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
            builder.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, 0);
            builder.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.StructuredPostal.ContentItemType);
            // Address1 and Address2 are joined with a space into the single street field, so a
            // null Address2 leaves a trailing space.
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.Street, provider.Address1 + " " + provider.Address2);
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.InterfaceConsts.Type, "Work");
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.City, provider.City);
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.InterfaceConsts.Type, "Work");
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.Postcode, provider.Zip);
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.InterfaceConsts.Type, "Work");
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.Region, provider.State);
            builder.WithValue(ContactsContract.CommonDataKinds.StructuredPostal.InterfaceConsts.Type, "Work");
            ops.Add(builder.Build());

            try
            {
                // ApplyBatch runs the four inserts together and returns one result per operation.
                ContentProviderResult[] res = AppContext.ContentResolver.ApplyBatch(ContactsContract.Authority, ops);
                if (res.Length != 0)
                    message = HxResources.Contacts_SuccessfullyAdded;
            }
            catch (Exception e)
            {
                // Any failure returns the exception text to the caller instead of propagating.
                message = e.Message;
            }
            return message;
        }

        protected override bool _ContactExists(PhoneContact provider)
        {
            try
            {
                var projection = new[]
                    { ContactsContract.CommonDataKinds.Phone.Number, ContactsContract.Contacts.InterfaceConsts.DisplayName };
                // Reformats ten consecutive digits into the displayed form, for example 5551234567
                // becomes (555)-123-4567; input without such a run is left unchanged.
                var number = System.Text.RegularExpressions.Regex.Replace(provider.Phone, @"(\d{3})(\d{3})(\d{4})",
                    "($1)-$2-$3");
                // data1 is the column that Phone.Number maps to, so both the number and the
                // display name must match exactly.
                var selection = "data1 = ? AND display_name = ?";
                var selectionArgs = new[] { number, provider.Name };
                AndroidX.Loader.Content.CursorLoader loader = new AndroidX.Loader.Content.CursorLoader(AppContext, ContactsContract.CommonDataKinds.Phone.ContentUri, projection,
                    selection, selectionArgs, null);


                // LoadInBackground runs the query synchronously on the calling thread and returns
                // a Java object that must be cast to ICursor.
                var cursor = loader.LoadInBackground().JavaCast<ICursor>();

                try
                {
                    return cursor.Count > 0;
                }
                finally
                {
                    // Closes the cursor whether or not reading Count succeeds.
                    cursor.Close();
                }
            }
            catch
            {
                // Errors such as a null phone or a failed query are reported as "not found", so
                // callers cannot tell them apart from a real miss.
                return false;
            }
        }
    }
}
