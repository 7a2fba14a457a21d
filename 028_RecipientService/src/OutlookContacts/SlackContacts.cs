/*
 * Defines the data contracts that DataContractJsonSerializer fills from Microsoft Graph replies:
 * the signed-in account, pages of directory users, contact folders, and pages of contacts with
 * their e-mail and postal addresses. Each DataMember Name is the exact JSON key, so a field keeps
 * its null default when that key is absent from the reply. The list types wrap the reply's value
 * array. UsersList and ContactsList also carry @odata.nextLink, the URL of the next page, which
 * stays null when the reply has no such key.
 */
using System.Runtime.Serialization;

namespace RecipientService.OutlookContacts
{
    /// <summary>
    /// Basic profile of the signed-in account, read by both GetAccountInfo overloads from the /me
    /// endpoint.
    /// </summary>
    [DataContract]
    class OlAccountInfo
    {
        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "mail")]
        public string mail;

        [DataMember(Name = "givenName")]
        public string givenName;

        [DataMember(Name = "surname")]
        public string surname;

        [DataMember(Name = "displayName")]
        public string displayName;

        [DataMember(Name = "userPrincipalName")]
        public string userPrincipalName;
    }

    /// <summary>
    /// One page of directory users; nextLink, when set, is the full URL to request for the
    /// following page and can be passed back as skiptoken.
    /// </summary>
    [DataContract]
    class UsersList
    {
        [DataMember(Name = "@odata.nextLink")]
        public string nextLink;

        [DataMember(Name = "value")]
        public User[] users;
    }

    /// <summary>
    /// One directory user taken from a UsersList page.
    /// </summary>
    [DataContract]
    class User
    {
        [DataMember(Name = "displayName")]
        public string displayName;

        [DataMember(Name = "givenName")]
        public string givenName;

        [DataMember(Name = "surname")]
        public string surname;

        [DataMember(Name = "jobTitle")]
        public string jobTitle;

        /// <summary>
        /// An array, since the reply lists business phones as a JSON array.
        /// </summary>
        [DataMember(Name = "businessPhones")]
        public string[] businessPhones;

        [DataMember(Name = "mobilePhone")]
        public string mobilePhone;

        [DataMember(Name = "officeLocation")]
        public string officeLocation;

        [DataMember(Name = "mail")]
        public string mail;

        [DataMember(Name = "preferredLanguage")]
        public string preferredLanguage;

        [DataMember(Name = "userPrincipalName")]
        public string userPrincipalName;

        [DataMember(Name = "id")]
        public string id;
    }

    /// <summary>
    /// Holds only the value array and has no nextLink member, so any next-page link in the reply is
    /// not read.
    /// </summary>
    [DataContract]
    class FoldersList
    {
        [DataMember(Name = "value")]
        public Folder[] folders;
    }

    [DataContract]
    class Folder
    {
        [DataMember(Name = "displayName")]
        public string displayName;

        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "parentFolderId")]
        public string parentFolderId;
    }

    /// <summary>
    /// One page of contacts; nextLink is the next page's full URL, which GetAllContacts accepts as
    /// skiptoken.
    /// </summary>
    [DataContract]
    class ContactsList
    {
        [DataMember(Name = "@odata.nextLink")]
        public string nextLink;

        [DataMember(Name = "value")]
        public Entry[] entries;
    }

    /// <summary>
    /// One contact item. Date fields such as createdDateTime, lastModifiedDateTime and birthday
    /// stay as the raw JSON strings and are not parsed here.
    /// </summary>
    [DataContract]
    class Entry
    {
        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "changeKey")]
        public string changeKey;

        [DataMember(Name = "categories")]
        public string[] categories;

        [DataMember(Name = "createdDateTime")]
        public string createdDateTime;

        [DataMember(Name = "lastModifiedDateTime")]
        public string lastModifiedDateTime;

        [DataMember(Name = "parentFolderId")]
        public string parentFolderId;

        [DataMember(Name = "birthday")]
        public string birthday;

        [DataMember(Name = "fileAs")]
        public string fileAs;

        [DataMember(Name = "displayName")]
        public string displayName;

        [DataMember(Name = "givenName")]
        public string givenName;

        [DataMember(Name = "initials")]
        public string initials;

        [DataMember(Name = "middleName")]
        public string middleName;

        [DataMember(Name = "nickName")]
        public string nickName;

        [DataMember(Name = "surname")]
        public string surname;

        [DataMember(Name = "generation")]
        public string generation;

        /// <summary>
        /// Each element pairs an address with a display name, and a contact can have several.
        /// </summary>
        [DataMember(Name = "emailAddresses")]
        public EmailAddress[] emailAddresses;

        [DataMember(Name = "imAddresses")]
        public string[] imAddresses;

        [DataMember(Name = "jobTitle")]
        public string jobTitle;

        [DataMember(Name = "companyName")]
        public string companyName;

        [DataMember(Name = "department")]
        public string department;

        [DataMember(Name = "officeLocation")]
        public string officeLocation;

        [DataMember(Name = "profession")]
        public string profession;

        [DataMember(Name = "businessHomePage")]
        public string businessHomePage;

        [DataMember(Name = "assistantName")]
        public string assistantName;

        [DataMember(Name = "manager")]
        public string manager;

        [DataMember(Name = "homePhones")]
        public string[] homePhones;

        [DataMember(Name = "businessPhones")]
        public string[] businessPhones;

        [DataMember(Name = "mobilePhone")]
        public string mobilePhone;

        /// <summary>
        /// Each postal address is a nested object, null when its key is absent from the reply.
        /// </summary>
        [DataMember(Name = "homeAddress")]
        public PhysicalAddress homeAddress;
        [DataMember(Name = "businessAddress")]
        public PhysicalAddress businessAddress;
        [DataMember(Name = "otherAddress")]
        public PhysicalAddress otherAddress;

        [DataMember(Name = "yomiCompanyName")]
        public string yomiCompanyName;

        [DataMember(Name = "yomiGivenName")]
        public string yomiGivenName;

        [DataMember(Name = "yomiSurname")]
        public string yomiSurname;
    }

    /// <summary>
    /// Maps one element of a contact's emailAddresses array.
    /// </summary>
    [DataContract]
    class EmailAddress
    {
        [DataMember(Name = "address")]
        public string address;

        [DataMember(Name = "name")]
        public string name;
    }

    /// <summary>
    /// Maps one postal address object; every part, postal code included, is kept as a string.
    /// </summary>
    [DataContract]
    class PhysicalAddress
    {
        [DataMember(Name = "street")]
        public string street;

        [DataMember(Name = "city")]
        public string city;

        [DataMember(Name = "state")]
        public string state;

        [DataMember(Name = "countryOrRegion")]
        public string countryOrRegion;

        [DataMember(Name = "postalCode")]
        public string postalCode;
    }
}
