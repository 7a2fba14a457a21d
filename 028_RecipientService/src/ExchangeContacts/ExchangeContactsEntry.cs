/*
 * Builds one recipient record from an Exchange contact and one of its email addresses. It flattens
 * the contact's name, postal address, IM address, phone number and company into plain strings and
 * small item objects. The constructor fills each field through its Set helpers and then derives
 * DisplayName from the name parts. SetEmailItem must run before that step because the email's
 * display name is the last fallback. Missing values become empty strings, except CompanyItem,
 * which stays null when the contact has neither a company name nor a business address.
 */
using Microsoft.Exchange.WebServices.Data;
using System.Xml;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Text;

namespace RecipientService.ExchangeContacts
{
    internal class ExchangeContactsEntry : IRecipientEntry
    {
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

        public ExchangeContactsEntry(Contact contactEntry, EmailAddress email)
        {
            Id = contactEntry.Id.UniqueId;
            // The contact's own display name is kept only when it has neither a given name nor a
            // surname; otherwise it is rebuilt below.
            DisplayName = contactEntry.DisplayName ?? string.Empty;
            FirstName = contactEntry.GivenName ?? string.Empty;
            LastName = contactEntry.Surname ?? string.Empty;
            string middleName = contactEntry.MiddleName ?? string.Empty;
            SetOrganization(contactEntry);
            SetAddress(contactEntry);
            SetEmailItem(email);
            SetIMItem(contactEntry);
            SetPhoneItem(contactEntry);
            SetCompanyItem(contactEntry);
            // With both names present the form is "Last, First Middle": surname S, given name G
            // and middle name M give "S, G M".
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
                // With only one of the two names, concatenation just yields that name, and the
                // middle name follows after a space. For example, surname S with middle name M
                // gives "S M".
                DisplayName = LastName + FirstName;
                if (!string.IsNullOrEmpty(DisplayName) && !string.IsNullOrEmpty(middleName))
                {
                    DisplayName += " ";
                }
                DisplayName += middleName;
            }

            // Reached with an empty value only when the names and the contact's display name are
            // all empty. EmailItem is non-null here because SetEmailItem assigns it in both
            // branches.
            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = EmailItem.displayName;
            }
        }

        private void SetOrganization(Contact entry)
        {
            Organization = entry.CompanyName ?? string.Empty;
        }

        /// <summary>
        /// Picks one postal address and formats it; Address is empty when the contact has none.
        /// </summary>
        private void SetAddress(Contact entry)
        {
            var structuredPostalAddress = GetStructuredPostalAddress(entry);
            if (structuredPostalAddress == null)
            {
                Address = string.Empty;
                return;
            }

            Address = FormatPhysicalAddress(structuredPostalAddress);
        }

        /// <summary>
        /// Lookup order is Business, then Home, then Other. The first key present wins, and null is
        /// returned when none is present or the collection itself is null.
        /// </summary>
        private static PhysicalAddressEntry GetStructuredPostalAddress(Contact entry)
        {
            if (entry.PhysicalAddresses == null)
            {
                return null;
            }

            PhysicalAddressEntry physicalAddressEntry;
            if (!entry.PhysicalAddresses.TryGetValue(PhysicalAddressKey.Business, out physicalAddressEntry) &&
                !entry.PhysicalAddresses.TryGetValue(PhysicalAddressKey.Home, out physicalAddressEntry))
            {
                entry.PhysicalAddresses.TryGetValue(PhysicalAddressKey.Other, out physicalAddressEntry);
            }
            return physicalAddressEntry;
        }

        /// <summary>
        /// Joins the non-empty parts as "Street, City, State PostalCode, Country", so parts S, C,
        /// ST, P and X give "S, C, ST P, X". Each separator is written before its own part, so it
        /// appears only when that part is present.
        /// </summary>
        private static string FormatPhysicalAddress(PhysicalAddressEntry physicalAddress)
        {
            StringBuilder s = new StringBuilder();
            if (physicalAddress.Street != null && physicalAddress.Street.Length > 0)
            {
                s.Append(physicalAddress.Street);
            }

            if (physicalAddress.City != null && physicalAddress.City.Length > 0)
            {
                s.Append(", ");
                s.Append(physicalAddress.City);
            }

            if (physicalAddress.State != null && physicalAddress.State.Length > 0)
            {
                s.Append(", ");
                s.Append(physicalAddress.State);
            }

            if (physicalAddress.PostalCode != null && physicalAddress.PostalCode.Length > 0)
            {
                s.Append(" ");
                s.Append(physicalAddress.PostalCode);
            }

            if (physicalAddress.CountryOrRegion != null && physicalAddress.CountryOrRegion.Length > 0)
            {
                s.Append(", ");
                s.Append(physicalAddress.CountryOrRegion);
            }

            return s.ToString();
        }

        /// <summary>
        /// A null address still produces an EmailItem with empty strings, so callers can read
        /// EmailItem.email without a null check. The category is None in both branches.
        /// </summary>
        private void SetEmailItem(EmailAddress email)
        {
            if (email == null)
            {
                EmailItem = new EmailItem()
                {
                    category = EmailCategory.None,
                    displayName = string.Empty,
                    email = string.Empty
                };
                return;
            }

            EmailCategory category = EmailCategory.None;
            string emailAddress = email.Address == null ? string.Empty : email.Address;
            string displayName = email.Name == null ? string.Empty : email.Name;

            EmailItem = new EmailItem()
            {
                category = category,
                displayName = displayName,
                email = emailAddress
            };
        }

        /// <summary>
        /// Uses the first of the three IM slots that is present and puts that same value in both
        /// displayName and email.
        /// </summary>
        private void SetIMItem(Contact entry)
        {
            string message;
            if (!entry.ImAddresses.TryGetValue(ImAddressKey.ImAddress1, out message) &&
                !entry.ImAddresses.TryGetValue(ImAddressKey.ImAddress2, out message))
            {
                entry.ImAddresses.TryGetValue(ImAddressKey.ImAddress3, out message);
            }

            if (message == null)
            {
                IMItem = new IMItem()
                {
                    displayName = string.Empty,
                    email = string.Empty,
                };
                return;
            }

            IMItem = new IMItem()
            {
                displayName = message,
                email = message
            };
        }

        /// <summary>
        /// A primary phone keeps category None. Otherwise the first number found is used, in the
        /// order Home, Business, Mobile, the three fax kinds, Pager, OtherTelephone, with the
        /// matching category. A contact with only business and mobile numbers therefore gets the
        /// business number as Work.
        /// </summary>
        private void SetPhoneItem(Contact entry)
        {
            PhoneCategory category = PhoneCategory.None;
            string phoneNumber;
            if (!entry.PhoneNumbers.TryGetValue(PhoneNumberKey.PrimaryPhone, out phoneNumber))
            {
                if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.HomePhone, out phoneNumber))
                {
                    category = PhoneCategory.Home;
                }
                else if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.BusinessPhone, out phoneNumber))
                {
                    category = PhoneCategory.Work;
                }
                else if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.MobilePhone, out phoneNumber))
                {
                    category = PhoneCategory.Mobile;
                }
                else if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.HomeFax, out phoneNumber))
                {
                    category = PhoneCategory.Fax;
                }
                else if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.BusinessFax, out phoneNumber))
                {
                    category = PhoneCategory.Fax;
                }
                else if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.OtherFax, out phoneNumber))
                {
                    category = PhoneCategory.Fax;
                }
                else if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.Pager, out phoneNumber))
                {
                    category = PhoneCategory.Pager;
                }
                else if (entry.PhoneNumbers.TryGetValue(PhoneNumberKey.OtherTelephone, out phoneNumber))
                {
                    category = PhoneCategory.Other;
                }
            }

            // phoneNumber is null only when every lookup failed, which gives an empty number with
            // category None.
            if (phoneNumber == null)
            {
                PhoneItem = new PhoneItem()
                {
                    category = PhoneCategory.None,
                    number = string.Empty
                };
                return;
            }

            PhoneItem = new PhoneItem()
            {
                category = category,
                number = phoneNumber
            };
        }

        /// <summary>
        /// Unlike SetAddress, only the business address is considered here. The company name and
        /// that address may each be empty on their own.
        /// </summary>
        private void SetCompanyItem(Contact entry)
        {
            string address = string.Empty;
            string displayName = string.Empty;

            if (null != entry.PhysicalAddresses)
            {
                PhysicalAddressEntry companyAddress = null;
                if (entry.PhysicalAddresses.TryGetValue(PhysicalAddressKey.Business, out companyAddress))
                {
                    address = FormatPhysicalAddress(companyAddress);
                }
            }

            if (entry.CompanyName != null)
            {
                displayName = entry.CompanyName;
            }

            // This early return leaves CompanyItem unset, so readers of the property must allow
            // for null.
            if (address.Length == 0 && displayName.Length == 0)
            {
                return;
            }

            CompanyItem = new CompanyItem()
            {
                address = address,
                displayName = displayName
            };
        }
    }
}
