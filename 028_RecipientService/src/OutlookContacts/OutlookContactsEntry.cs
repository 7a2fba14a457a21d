/*
 * Builds one flat recipient record either from a personal contact paired with one of its email
 * addresses, or from an organization user paired with an email string. Each constructor copies the
 * id and names, then calls setters that pick the first usable address, phone, IM address and
 * company name by a fixed priority, and finally derives the display name. The email item is set
 * before the display name because it is the last fallback for an empty name. Parts missing from
 * the source stay null, except Organization and Address, which the contact path sets to empty
 * strings.
 */
using System.Text;

namespace RecipientService.OutlookContacts
{
    internal class OutlookContactsEntry : IRecipientEntry
    {
        /// <summary>
        /// The generator calls this once per email address of the same contact, so entries built
        /// from one contact differ only in their email item.
        /// </summary>
        public OutlookContactsEntry(Entry entry, EmailAddress email)
        {
            Id = entry.id;
            DisplayName = entry.displayName ?? string.Empty;
            FirstName = entry.givenName ?? string.Empty;
            LastName = entry.surname ?? string.Empty;
            // The middle name is not stored; it only feeds the display name below.
            string middleName = entry.middleName ?? string.Empty;

            // set organization
            SetOrganization(entry);

            // set address
            SetAddress(entry);

            // set email
            SetEmailItem(email);

            // set im
            SetIMItem(entry);

            // set phone
            SetPhoneItem(entry);

            // set company
            SetCompanyItem(entry);

            // set display name
            if (!string.IsNullOrEmpty(LastName) && !string.IsNullOrEmpty(FirstName))
            {
                // With both names present: surname Doe, given name Jane and middle name Q give
                // "Doe, Jane Q".
                DisplayName = LastName + ", " + FirstName;
                // combine last, first, middle name if firstName and lastName are not empty
                if (!string.IsNullOrEmpty(middleName))
                {
                    DisplayName = DisplayName + " " + middleName;
                }
            }
            else if (!(string.IsNullOrEmpty(LastName) && string.IsNullOrEmpty(FirstName)))
            {
                // combine last, first, middle name if firstName or lastName only one name is not empty
                DisplayName = LastName + FirstName;
                // With only one name there is no comma: surname Doe and middle name Q give "Doe
                // Q". A middle name with neither first nor last name skips this branch and keeps
                // the source display name.
                if (!string.IsNullOrEmpty(DisplayName) && !string.IsNullOrEmpty(middleName))
                {
                    DisplayName += " ";
                }

                DisplayName += middleName;
            }

            // Last fallback is the email item's name, which is the email's own name or else its
            // address, so the result is empty only when both are empty.
            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = EmailItem.displayName;
            }
        }

        // Create from a azure User object, i.e. from the email list of an organization
        public OutlookContactsEntry(User entry, string email)
        {
            // Users are read for names, email and phone only, so Organization, Address, IMItem and
            // CompanyItem stay null on this path.
            Id = entry.id;
            DisplayName = entry.displayName ?? string.Empty;
            FirstName = entry.givenName ?? string.Empty;
            LastName = entry.surname ?? string.Empty;

            // set email
            SetEmailItem(email);

            // set phone
            SetPhoneItem(entry);

            // set display name
            if (!string.IsNullOrEmpty(LastName) && !string.IsNullOrEmpty(FirstName))
            {
                // Same rule as for contacts but without a middle name: Doe and Jane give "Doe,
                // Jane", and a single name is used alone.
                DisplayName = LastName + ", " + FirstName;
            }
            else if (!(string.IsNullOrEmpty(LastName) && string.IsNullOrEmpty(FirstName)))
            {
                DisplayName = LastName + FirstName;
            }

            // The user path sets the email item's name equal to the address, so a user with no
            // usable name is shown by the address.
            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = EmailItem.displayName;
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

        private void SetOrganization(Entry entry)
        {
            // The same lookup feeds CompanyItem, but here a missing name becomes an empty string,
            // while CompanyItem stays null.
            string organization = GetCompanyName(entry);
            Organization = organization ?? string.Empty;
        }

        private void SetAddress(Entry entry)
        {
            PhysicalAddress physicalAddress = GetStructuredPostalAddress(entry);
            // Null means none of the three addresses has any field set.
            if (physicalAddress == null)
            {
                Address = string.Empty;
                return;
            }

            Address = FormatPhysicalAddress(physicalAddress);
        }

        private static PhysicalAddress GetStructuredPostalAddress(Entry entry)
        {
            // Home is preferred over business and business over other; an address counts only if
            // at least one of its five fields is non-empty.
            if (IsValidPhysicalAddress(entry.homeAddress))
            {
                return entry.homeAddress;
            }
            else if (IsValidPhysicalAddress(entry.businessAddress))
            {
                return entry.businessAddress;
            }
            else if (IsValidPhysicalAddress(entry.otherAddress))
            {
                return entry.otherAddress;
            }

            return null;
        }

        private static bool IsValidPhysicalAddress(PhysicalAddress physicalAddress)
        {
            if (physicalAddress == null ||
                (string.IsNullOrEmpty(physicalAddress.street) &&
                string.IsNullOrEmpty(physicalAddress.city) &&
                string.IsNullOrEmpty(physicalAddress.state) &&
                string.IsNullOrEmpty(physicalAddress.countryOrRegion) &&
                string.IsNullOrEmpty(physicalAddress.postalCode)))
            {
                return false;
            }

            return true;
        }

        private static string FormatPhysicalAddress(PhysicalAddress physicalAddress)
        {
            // Present parts are joined as street, city and state with commas, then the postal code
            // after a space, then the country: 1 Main St, Springfield, IL 62701, USA.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(physicalAddress.street))
            {
                sb.Append(physicalAddress.street);
            }
            if (!string.IsNullOrEmpty(physicalAddress.city))
            {
                sb.Append(", ");
                sb.Append(physicalAddress.city);
            }
            if (!string.IsNullOrEmpty(physicalAddress.state))
            {
                sb.Append(", ");
                sb.Append(physicalAddress.state);
            }
            if (!string.IsNullOrEmpty(physicalAddress.postalCode))
            {
                sb.Append(' ');
                sb.Append(physicalAddress.postalCode);
            }
            if (!string.IsNullOrEmpty(physicalAddress.countryOrRegion))
            {
                sb.Append(", ");
                sb.Append(physicalAddress.countryOrRegion);
            }

            return sb.ToString();
        }

        private void SetEmailItem(EmailAddress email)
        {
            EmailCategory category = EmailCategory.None;
            // Category is always None; a null address becomes empty, and the name falls back to
            // the address when the email has no name of its own.
            string address = string.IsNullOrEmpty(email.address) ? string.Empty : email.address;
            string name = string.IsNullOrEmpty(email.name) ? address : email.name;
            EmailItem = new EmailItem { category = category, displayName = name, email = address };
        }

        private void SetEmailItem(string email)
        {
            EmailCategory category = EmailCategory.None;
            // Users carry no separate email name, so the address also serves as the display name
            // that the User constructor falls back to.
            string address = string.IsNullOrEmpty(email) ? string.Empty : email;
            string name = address;
            EmailItem = new EmailItem { category = category, displayName = name, email = address };
        }

        private void SetIMItem(Entry entry)
        {
            // Only the first IM address is kept, and its display name is always empty; with none,
            // IMItem stays null.
            if (entry.imAddresses == null || entry.imAddresses.Length == 0)
            {
                return;
            }

            string address = entry.imAddresses[0];
            IMItem = new IMItem { displayName = string.Empty, email = address };
        }

        private void SetPhoneItem(Entry entry)
        {
            string number = GetPhoneNumber(entry);
            // With no number, PhoneItem stays null rather than holding an empty item.
            if (string.IsNullOrEmpty(number))
            {
                return;
            }

            PhoneCategory category = PhoneCategory.None;
            PhoneItem = new PhoneItem { category = category, number = number };
        }

        private void SetPhoneItem(User user)
        {
            string number = GetPhoneNumber(user);
            if (string.IsNullOrEmpty(number))
            {
                return;
            }

            PhoneCategory category = PhoneCategory.None;
            PhoneItem = new PhoneItem { category = category, number = number };
        }

        private static string GetPhoneNumber(Entry entry)
        {
            // Priority is the first home phone, then the first business phone, then the mobile
            // phone; either array may be null or empty.
            if (entry.homePhones != null && entry.homePhones.Length > 0)
            {
                return entry.homePhones[0];
            }
            else if (entry.businessPhones != null && entry.businessPhones.Length > 0)
            {
                return entry.businessPhones[0];
            }
            else if (!string.IsNullOrEmpty(entry.mobilePhone))
            {
                return entry.mobilePhone;
            }
            return null;
        }

        private static string GetPhoneNumber(User user)
        {
            // Users have no home phones here, so the first business phone comes first, then the
            // mobile phone.
            if (user.businessPhones != null && user.businessPhones.Length > 0)
            {
                return user.businessPhones[0];
            }
            else if (!string.IsNullOrEmpty(user.mobilePhone))
            {
                return user.mobilePhone;
            }
            return null;
        }

        private void SetCompanyItem(Entry entry)
        {
            string companyName = GetCompanyName(entry);
            if (string.IsNullOrEmpty(companyName))
            {
                return;
            }

            CompanyItem = new CompanyItem { address = string.Empty, displayName = companyName };
        }

        private static string GetCompanyName(Entry entry)
        {
            // The regular company name is preferred over yomiCompanyName; the result is null when
            // both are empty.
            if (!string.IsNullOrEmpty(entry.companyName))
            {
                return entry.companyName;
            }
            else if (!string.IsNullOrEmpty(entry.yomiCompanyName))
            {
                return entry.yomiCompanyName;
            }

            return null;
        }
    }
}
