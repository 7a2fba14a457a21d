/*
 * Creates a GoogleChatClient and runs Init with the host's id, name and keys, so its options store
 * exists before use.
 */
using System.Reflection;
using Microsoft.Win32;

namespace IMClient.GoogleChat
{
    [Obfuscation(Exclude = true)]
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var client = new GoogleChatClient();
            client.Init(id, name, regKey, globalKey);
            return client;
        }
    }
}
