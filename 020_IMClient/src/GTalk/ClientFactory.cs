/*
 * Creates a GTalkClient and runs Init with the host's id, name and keys, so its options store
 * exists before use.
 */
using System.Reflection;
using Microsoft.Win32;

namespace IMClient.GTalk
{
    [Obfuscation(Exclude = true)]
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var client = new GTalkClient();
            client.Init(id, name, regKey, globalKey);
            return client;
        }
    }
}
