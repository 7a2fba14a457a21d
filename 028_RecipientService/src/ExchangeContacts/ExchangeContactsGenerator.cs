/*
 * Turns one Exchange contact into recipient entries, one per distinct email address in its three
 * address slots. Each slot builds a full ExchangeContactsEntry. Entries with an empty address are
 * dropped, and the second and third slots are also dropped when their address equals an earlier
 * kept one ignoring case. A contact therefore yields between zero and three entries.
 */
using Microsoft.Exchange.WebServices.Data;
using System.Collections.Generic;

namespace RecipientService.ExchangeContacts
{
    internal class ExchangeContactsGenerator
    {
        public static List<ExchangeContactsEntry> GenerateContactEntries(Contact contactEntry)
        {
            // A null address collection returns null rather than an empty list, which the caller
            // has to check.
            if (contactEntry.EmailAddresses == null)
            {
                return null;
            }

            List<ExchangeContactsEntry> entryList = new List<ExchangeContactsEntry>();
            EmailAddress email;

            if (contactEntry.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress1, out email))
            {
                ExchangeContactsEntry entry = new ExchangeContactsEntry(contactEntry, email);
                if (!string.IsNullOrEmpty(entry.EmailItem.email))
                {
                    entryList.Add(entry);
                }
            }
            if (contactEntry.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress2, out email))
            {
                ExchangeContactsEntry entry = new ExchangeContactsEntry(contactEntry, email);
                // Two slots holding the same address in different letter case give a single entry,
                // taken from the earlier slot.
                if (!string.IsNullOrEmpty(entry.EmailItem.email) && entryList.Exists(tempEntry => string.Equals(tempEntry.EmailItem.email, entry.EmailItem.email, System.StringComparison.InvariantCultureIgnoreCase)) == false)
                {
                    entryList.Add(entry);
                }
            }
            if (contactEntry.EmailAddresses.TryGetValue(EmailAddressKey.EmailAddress3, out email))
            {
                ExchangeContactsEntry entry = new ExchangeContactsEntry(contactEntry, email);
                if (!string.IsNullOrEmpty(entry.EmailItem.email) && entryList.Exists(tempEntry => string.Equals(tempEntry.EmailItem.email, entry.EmailItem.email, System.StringComparison.InvariantCultureIgnoreCase)) == false)
                {
                    entryList.Add(entry);
                }
            }
            return entryList;
        }
    }
}
