namespace RecipientService.LDAPContacts
{
	using System;
	using System.Collections.Generic;
	using System.DirectoryServices.Protocols;

	/// <summary>
	/// LDAP contacts generator.
	/// </summary>
	class LDAPContactsGenerator
	{
		#region Public methods

		/// <summary>
		/// Generates contact entries.
		/// </summary>
		/// <returns>The contact entries.</returns>
		/// <param name="entry">Entry.</param>
		public static List<LDAPContactsEntry> GenerateContactEntries(SearchResultEntry entry)
		{
			// Access attribute for email
			DirectoryAttribute attribute = entry.Attributes["mail"];
			// Null, not an empty list, means the entry has no mail attribute; callers must check
			// for it.
			if (attribute == null)
			{
				return null;
			}

			List<LDAPContactsEntry> contactList = new List<LDAPContactsEntry>();
			// A multi-valued mail attribute yields one recipient per distinct address.
			for (int i = 0; i < attribute.Count; ++i)
			{
				// Get value
				string val = attribute[i] as string;

				// Generate entry from it
				LDAPContactsEntry contactEntry = new LDAPContactsEntry(entry, val);

				// Add to list if it doesn't exist
				if (!String.IsNullOrEmpty(contactEntry.EmailItem.email) &&
					!contactList.Exists(tempEntry => String.Equals(tempEntry.EmailItem.email, contactEntry.EmailItem.email, StringComparison.InvariantCultureIgnoreCase)))
				{
					contactList.Add(contactEntry);
				}
			}

			return contactList;
		}

		#endregion
	}
}
