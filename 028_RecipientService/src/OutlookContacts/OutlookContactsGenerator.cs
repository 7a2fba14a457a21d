/*
 * Turns a source contact into one entry per distinct email address, or an organization user into
 * at most one entry. A contact without email addresses gives null rather than an empty list. A
 * user missing mail, given name or surname also gives null, so callers must check for null before
 * using the result.
 */
using System;
using System.Collections.Generic;

namespace RecipientService.OutlookContacts
{
    internal class OutlookContactsGenerator
    {
        public static List<OutlookContactsEntry> GenerateContactEntries(Entry entry)
        {
            if (entry.emailAddresses == null || entry.emailAddresses.Length == 0)
            {
                return null;
            }

            List<OutlookContactsEntry> entries = new List<OutlookContactsEntry>();
            foreach (EmailAddress email in entry.emailAddresses)
            {
                OutlookContactsEntry contactEntry = new OutlookContactsEntry(entry, email);
                if (!string.IsNullOrEmpty(contactEntry.EmailItem.email) && !entries.Exists((OutlookContactsEntry tempEntry) =>
                {
                    return string.Equals(tempEntry.EmailItem.email, contactEntry.EmailItem.email,
                        StringComparison.InvariantCultureIgnoreCase);
                }))
                {
                    entries.Add(contactEntry);
                 }
            }

            return entries;
        }

        //Create from a azure User object, i.e. from the email list of an organization
        public static List<OutlookContactsEntry> GenerateUsersEntries(User user)
        {
            // A user lacking a given name or surname is skipped entirely, even when it has a mail
            // address.
            if (string.IsNullOrEmpty(user.mail) || string.IsNullOrEmpty(user.givenName) || string.IsNullOrEmpty(user.surname))
            {
                return null;
            }

            List<OutlookContactsEntry> entries = new List<OutlookContactsEntry>();
            OutlookContactsEntry contactEntry = new OutlookContactsEntry(user, user.mail ?? user.userPrincipalName);
            if (!string.IsNullOrEmpty(contactEntry.EmailItem.email) && !entries.Exists((OutlookContactsEntry tempEntry) =>
            {
                return string.Equals(tempEntry.EmailItem.email, contactEntry.EmailItem.email,
                    StringComparison.InvariantCultureIgnoreCase);
            }))
            {
                entries.Add(contactEntry);
            }

            return entries;
        }
    }
}
