/*
 * Builds an Outlook PO contacts client and runs its Init step before returning it as a Client.
 */
using Microsoft.Win32;

namespace RecipientClient.OutlookPOContacts
{
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var client = new OutlookPOContactsClient(id, name, regKey, globalKey);
            client.Init();
            return client;
        }
    }
}
