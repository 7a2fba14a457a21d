/*
 * Constructs an LDAPContactsClient from the registry keys, id and name, calls Init on it, and
 * returns it as the base Client.
 */
using System.Security.Principal;
using Microsoft.Win32;

namespace RecipientClient.LDAPContacts
{
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var newclient = new LDAPContactsClient(id, name, regKey, globalKey);
            newclient.Init();
            return newclient;
        }
    }
}
