/*
 * Builds an Outlook contacts client from the given registry keys, id and name, and calls Init on
 * it before returning it as a Client.
 */
using System.Reflection;
using Microsoft.Win32;

namespace RecipientClient.OutlookContacts
{
    [Obfuscation(Exclude = true)]
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var client = new OutlookContactsClient(id, name, regKey, globalKey);
            client.Init();
            return client;
        }
    }
}
