/*
 * Wraps one SlackUserInfo in a new single-element list of SlackContactsEntry, so each call yields
 * exactly one entry.
 */
using RecipientService.OAuth2;
using RecipientService.OutlookContacts;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace RecipientService.SlackContacts
{
    class SlackContactsGenerator
    {
        public static List<SlackContactsEntry> GenerateContactEntries(SlackUserInfo userInfo)
        {
            return new List<SlackContactsEntry> { new SlackContactsEntry(userInfo) };
        }
    }
}
