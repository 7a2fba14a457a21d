/*
 * Builds an ExchangeContactsClient, runs its Init step, and returns it typed as the shared Client
 * base.
 */
using Microsoft.Win32;

namespace RecipientClient.ExchangeContacts
{
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var newClient = new ExchangeContactsClient(id, name, regKey, globalKey);
            newClient.Init();
            return newClient;
        }
    }
}
