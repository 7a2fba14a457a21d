/*
 * Builds a TeamsClient, initialises it with the id, name and both registry keys, and returns it as
 * a Client.
 */
using System.Reflection;
using Microsoft.Win32;

namespace IMClient.Teams
{
    [Obfuscation(Exclude = true)]
    public static class ClientFactory
    {
        public static Client Create(RegistryKey regKey, RegistryKey globalKey, int id, string name)
        {
            var client = new TeamsClient();
            client.Init(id, name, regKey, globalKey);
            return client;
        }
    }
}
