/*
 * Builds one recipient entry from an LDAP directory search result plus a chosen email address. The
 * constructor reads single attributes into the name, department, address, phone and company
 * fields, then derives a display name. The display name prefers surname and given name, falls back
 * to the displayName attribute, and finally uses the email. Only the first value of any
 * multi-valued attribute is used, and a missing attribute is detected by a null lookup.
 */
using RecipientService.LDAPContacts;
using System.DirectoryServices.Protocols;
using System.Security;

namespace RecipientService.LDAPContacts
{
    class LDAPContactsEntry : IRecipientEntry
    {
        public LDAPContactsEntry(SearchResultEntry entry, string email)
        {
            var attributes = entry.Attributes;

            // This displayName value is only a fallback; it is overwritten below whenever sn or
            // givenName is present.
            DisplayName = attributes["displayName"] == null ? string.Empty : attributes["displayName"][0].ToString();
            LastName = attributes["sn"] == null ? string.Empty : attributes["sn"][0].ToString();
            FirstName = attributes["givenName"] == null ? string.Empty : attributes["givenName"][0].ToString();
            // The initials attribute is treated as a middle name and used only in building
            // DisplayName.
            string middleName = attributes["initials"] == null ? string.Empty : attributes["initials"][0].ToString();
            Organization = attributes["department"] == null ? string.Empty : attributes["department"][0].ToString();
            Address = SetAddress(attributes);
            EmailItem = SetEmail(email);
            PhoneItem = SetPhoneItem(attributes);
            CompanyItem = SetCompanyItem(attributes);
            // With both names present the result is "Last, First" plus the initials: sn "Doe",
            // givenName "Jane", initials "Q" gives "Doe, Jane Q".
            if (!string.IsNullOrEmpty(LastName) && !string.IsNullOrEmpty(FirstName))
            {
                DisplayName = LastName + ", " + FirstName;
                if (!string.IsNullOrEmpty(middleName))
                {
                    DisplayName = DisplayName + " " + middleName;
                }
            }
            else if (!string.IsNullOrEmpty(LastName) || !string.IsNullOrEmpty(FirstName))
            {
                DisplayName = LastName + FirstName;
                if (!string.IsNullOrEmpty(DisplayName) && !string.IsNullOrEmpty(middleName))
                {
                    DisplayName += " ";
                }
                DisplayName += middleName;
            }
            // Reached when neither name was set and the displayName attribute was absent or empty;
            // SetEmail sets the email item's displayName to the email, so the address itself
            // becomes the display name.
            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = this.EmailItem.displayName;
            }
        }

        public string Id { get; private set; }
        public string DisplayName { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Organization { get; private set; }
        public string Address { get; private set; }
        public EmailItem EmailItem { get; private set; }
        public IMItem IMItem { get; private set; }
        public PhoneItem PhoneItem { get; private set; }
        public CompanyItem CompanyItem { get; private set; }


        /// <summary>
        /// Joins country, state, city and street in that order, each followed by a space, and skips
        /// missing ones. For example, co "US" and l "Springfield" give "US Springfield " with a
        /// trailing space.
        /// </summary>
        string SetAddress(SearchResultAttributeCollection attributes)
        {
            string country = attributes["co"] == null ? string.Empty : attributes["co"][0].ToString() + " ";
            string state = attributes["st"] == null ? string.Empty : attributes["st"][0].ToString() + " ";
            string city = attributes["l"] == null ? string.Empty : attributes["l"][0].ToString() + " ";
            string localPart = attributes["streetAddress"] == null ? string.Empty : attributes["streetAddress"][0].ToString() + " ";

            return country + state + city + localPart;
        }

        EmailItem SetEmail(string email)
        {
            return new EmailItem
            {
                category = EmailCategory.None,
                displayName = email,
                email = email,
            };
        }

        /// <summary>
        /// Picks the first phone attribute present in this order: homePhone, pager, mobile, fax,
        /// ipPhone. If none is present, the PhoneItem keeps its default category and number.
        /// </summary>
        PhoneItem SetPhoneItem(SearchResultAttributeCollection attributes)
        {
            PhoneItem phoneItem = new PhoneItem();

            if (attributes["homePhone"] != null)
            {
                phoneItem.category = PhoneCategory.Home;
                phoneItem.number = attributes["homePhone"][0].ToString();
            }
            else if (attributes["pager"] != null)
            {
                phoneItem.category = PhoneCategory.Pager;
                phoneItem.number = attributes["pager"][0].ToString();
            }
            else if (attributes["mobile"] != null)
            {
                phoneItem.category = PhoneCategory.Mobile;
                phoneItem.number = attributes["mobile"][0].ToString();
            }
            else if (attributes["facsimileTelephoneNumber"] != null)
            {
                phoneItem.category = PhoneCategory.Fax;
                phoneItem.number = attributes["facsimileTelephoneNumber"][0].ToString();
            }
            else if (attributes["ipPhone"] != null)
            {
                phoneItem.category = PhoneCategory.Other;
                phoneItem.number = attributes["ipPhone"][0].ToString();
            }

            return phoneItem;
        }

        /// <summary>
        /// The company name becomes the displayName; address is always empty.
        /// </summary>
        CompanyItem SetCompanyItem(SearchResultAttributeCollection attributes)
        {
            string company = attributes["company"] == null ? string.Empty : attributes["company"][0].ToString();

            return new CompanyItem
            {
                address = string.Empty,
                displayName = company
            };
        }
    }
}
