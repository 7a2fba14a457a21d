/*
 * Builds a read-only recipient record from one contact Person plus one chosen Email. The
 * constructor runs one setter per field group. Each group that comes as a list keeps the entry
 * whose metadata is marked primary, or else the first entry. A null or empty list leaves empty
 * strings rather than null. The display name falls back to the email's display name, which itself
 * falls back to the address, so SetEmailItem has to run before that check.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Web.Script.Serialization;
using Microsoft.Exchange.WebServices.Data;
using RecipientService.OAuth2;
using RecipientService.Utility;
using SecureStringOperations;
namespace RecipientService.GoogleContacts
{
    class GoogleContactsEntry : IRecipientEntry
    {
        /// <summary>
        /// The email comes in separately from the person, so the caller decides which address this
        /// entry stands for.
        /// </summary>
        public GoogleContactsEntry(Person person, Email email)
        {
            Id = person.resourceName;
            SetNames(person.names);
            SetOrganizations(person.organizations);
            SetEmailItem(email);
            SetIMItem(person.imClients);
            SetPhoneItem(person.phoneNumbers);
            SetAddress(person.addresses);
            // This check is safe to read only because SetEmailItem has already run and has set
            // EmailItem on every path, including a null email. For example, a person with no names
            // and an email that has a value but no display name ends with DisplayName equal to
            // that email value.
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
        private void SetNames(Name[] names)
        {
            // One lambda fills all three name fields, so the empty, primary and first-entry paths
            // assign them the same way. A null argument leaves all three as empty strings.
            Action<Name> setName = n =>
            {
                FirstName = n?.givenName ?? string.Empty;
                LastName = n?.familyName ?? string.Empty;
                DisplayName = n?.displayName ?? string.Empty;
            };
            if (names == null || names.Length == 0)
            {
                setName(null);
                return;
            }
            foreach (var name in names)
            {
                // The first name flagged primary wins and stops the loop. If no name is flagged,
                // the first entry in the array is used after the loop.
                if (name.metadata.primary)
                {
                    setName(name);
                    return;
                }
            }
            setName(names[0]);
        }
        private void SetOrganizations(Organization[] organizations)
        {
            if (organizations == null || organizations.Length == 0)
            {
                Organization = string.Empty;
                CompanyItem = new CompanyItem() {address = string.Empty, displayName = string.Empty };
                return;
            }
            Organization company = null;
            foreach (var org in organizations)
            {
                if (org.metadata.primary)
                {
                    company = org;
                    break;
                }
            }
            // When no organization is flagged primary, the first one is used. A null name or
            // location becomes an empty string, so Organization, which copies the display name, is
            // not null after this method.
            company = company ?? organizations[0];
            CompanyItem = new CompanyItem() {address = company.location ?? string.Empty, displayName = company.name ?? string.Empty};
            Organization = CompanyItem.displayName;
        }
        private void SetEmailItem(Email email)
        {
            if (email == null)
            {
                EmailItem = new EmailItem() {category = EmailCategory.None, displayName = string.Empty, email = string.Empty };
                return;
            }
            // A missing type and any type string not listed below both leave the category as None.
            // The switch compares strings case-sensitively, so "Work" maps to None.
            EmailCategory category = EmailCategory.None;
            if (!string.IsNullOrEmpty(email.type))
            {
                switch (email.type)
                {
                    case "other":
                        category = EmailCategory.Other;
                        break;
                    case "home":
                        category = EmailCategory.Home;
                        break;
                    case "work":
                        category = EmailCategory.Work;
                        break;
                    default:
                        category = EmailCategory.None;
                        break;
                }
            }
            var emailAddress = email.value ?? string.Empty;
            // When the email has no display name, the address itself is used in both fields.
            var displayName = email.displayName ?? emailAddress;
            EmailItem = new EmailItem() {category = category, displayName = displayName, email = emailAddress };
        }
        private void SetIMItem(ImClient[] imClients)
        {
            if (imClients == null || imClients.Length == 0)
            {
                IMItem = new IMItem() {displayName = string.Empty, email = string.Empty };
                return;
            }
            ImClient client = null;
            foreach (var im in imClients)
            {
                if (im.metadata.primary)
                {
                    client = im;
                    break;
                }
            }
            client = client ?? imClients[0];
            // The client's type string is stored as the display name, and its username is stored
            // in the email field.
            IMItem = new IMItem() { displayName = client.type ?? string.Empty, email = client.username };
        }
        private void SetPhoneItem(PhoneNumber[] phoneNumbers)
        {
            if (phoneNumbers == null || phoneNumbers.Length == 0)
            {
                PhoneItem = new PhoneItem() {category = PhoneCategory.None, number = string.Empty };
                return;
            }
            PhoneNumber phone = null;
            foreach (var p in phoneNumbers)
            {
                if (p.metadata.primary)
                {
                    phone = p;
                    break;
                }
            }
            phone = phone ?? phoneNumbers[0];
            // The three fax types all map to a single Fax category, so "workFax" and "homeFax"
            // give the same result. Any type not listed becomes None.
            PhoneCategory category = PhoneCategory.None;
            if (!string.IsNullOrEmpty(phone.type))
            {
                switch (phone.type)
                {
                    case "other":
                        category = PhoneCategory.Other;
                        break;
                    case "home":
                        category = PhoneCategory.Home;
                        break;
                    case "work":
                        category = PhoneCategory.Work;
                        break;
                    case "mobile":
                        category = PhoneCategory.Mobile;
                        break;
                    case "pager":
                        category = PhoneCategory.Pager;
                        break;
                    case "homeFax":
                    case "workFax":
                    case "otherFax":
                        category = PhoneCategory.Fax;
                        break;
                    default:
                        category = PhoneCategory.None;
                        break;
                }
            }
            PhoneItem = new PhoneItem() {category = category, number = phone.value };
        }
        private void SetAddress(Address[] addresses)
        {
            if (addresses == null || addresses.Length == 0)
            {
                Address = string.Empty;
                return;
            }
            // The formatted text of the first primary address wins. If none is primary, the first
            // address in the array is used.
            foreach (var address in addresses)
            {
                if (address.metadata.primary)
                {
                    Address = address.formattedValue;
                    return;
                }
            }
            Address = addresses[0].formattedValue;
        }
    }
}
