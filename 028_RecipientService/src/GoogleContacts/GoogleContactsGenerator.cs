/*
 * Turns one Google Person into recipient entries, one per distinct email address.
 */
using RecipientService.GoogleContacts;
using System;
using System.Collections.Generic;

namespace RecipientService.GoogleContacts
{
    class GoogleContactsGenerator
    {
        public static List<GoogleContactsEntry> GenerateContactEntries(Person person)
        {
            // Null means the person has no emails at all; an empty list is still possible when
            // every address is empty.
            if (person.emails == null || person.emails.Length == 0) return null;

            List<GoogleContactsEntry> entries = new List<GoogleContactsEntry>(person.emails.Length);
            foreach (var email in person.emails)
            {
                var entry = new GoogleContactsEntry(person, email);

                if (!string.IsNullOrEmpty(entry.EmailItem.email) && !entries.Exists(e => string.Equals(e.EmailItem.email, entry.EmailItem.email, StringComparison.InvariantCultureIgnoreCase)))
                {
                    entries.Add(entry);
                }
            }

            return entries;
        }
    }
}
