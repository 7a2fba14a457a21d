/*
 * Creates the LDAP-backed recipient service with the given auth handler.
 */
using static RecipientService.LDAPContacts.LDAPContactsAPI;

namespace RecipientService.LDAPContacts
{
    public static class ServiceFactory
    {
        public static IRecipientService Create(IAuthHandler handler)
        {
            return new LDAPContactsService(handler);
        }
    }
}
