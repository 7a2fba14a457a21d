/*
 * Defines the recipient model and service contracts. A service logs in and out, reports the
 * signed-in account and returns recipient entries, each carrying names, an address and one email,
 * IM, phone and company item. Hint login is a separate interface that a service may also
 * implement.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RecipientService
{
    public interface IRecipientEntry
    {
        string Id { get; }
        string DisplayName { get; }
        string FirstName { get; }
        string LastName { get; }
        string Organization { get; }
        string Address { get; }
        EmailItem EmailItem { get; }
        IMItem IMItem { get; }
        PhoneItem PhoneItem { get; }
        CompanyItem CompanyItem { get; }
    }

    public struct CompanyItem
    {
        public string displayName;
        public string address;
    }

    public enum EmailCategory
    {
        /// <summary>
        /// None is listed first, so it is the value 0, which a new EmailItem's category gets by
        /// default.
        /// </summary>
        None,
        Home,
        Work,
        Other
    };

    public struct EmailItem
    {
        public string displayName;
        public string email;
        public EmailCategory category;
    }

    public interface IRecipientService
    {
        Task Login();
        Task Logout();
        Task<AccountInfo> GetAccountInfo();
        Task<List<IRecipientEntry>> GetRecipientList(CancellationToken cancellationToken = default);
    }

    public interface IRecipientServiceHintLogin
    {
        Task LoginHint(string email);
    }

    public struct AccountInfo
    {
        public string userName;
        public string email;
    }

    public struct IMItem
    {
        public string displayName;
        public string email;
    }

    public enum PhoneCategory
    {
        /// <summary>
        /// As with EmailCategory, None is 0 and is the default of an unset PhoneItem.
        /// </summary>
        None,
        Home,
        Work,
        Mobile,
        Fax,
        Pager,
        Other
    }

    public struct PhoneItem
    {
        public string number;
        public PhoneCategory category;
    }
}
