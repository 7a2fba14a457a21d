/*
 * Pairs an LDAP connection with the search request to run on it.
 */
using System.DirectoryServices.Protocols;

namespace RecipientService.LDAPContacts
{
    struct ConnectInfo
    {
        public LdapConnection connection;
        public SearchRequest searchRequest;
    }
}
