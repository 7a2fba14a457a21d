/*
 * Creates a GoogleContactsClient from the registry keys, id and name, calls Init on it, and
 * returns it as the shared Client base.
 */
#region

using Microsoft.Win32;
using RecipientService;
using RecipientService.GoogleContacts;

#endregion

namespace RecipientClient.GoogleContacts
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var newclient = new GoogleContactsClient(id, name, regKey, globalKey);
            newclient.Init();
            return newclient;
        }
    }
}
