// Does the native host's part for the contact sources: creates a source through its public
// ClientFactory.Create with the host's registry keys, signs in a profile (system browser and
// loopback callback) and prints the profile's account and recipients.
// Usage: mono RecipientHostExample.exe google|outlook|outlookpo|exchange|ldap [profile]
using System;
using Microsoft.Win32;

namespace RecipientHostExample
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string source = args.Length > 0 ? args[0] : "google";
            string profile = args.Length > 1 ? args[1] : null;
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"Software\RecipientHostExample\" + source);
            RegistryKey globalKey = Registry.CurrentUser.CreateSubKey(@"Software\RecipientHostExample\Global");
            RecipientClient.Client client =
                source == "outlook" ? RecipientClient.OutlookContacts.ClientFactory.Create(regKey, globalKey, 2, source)
                : source == "outlookpo" ? RecipientClient.OutlookPOContacts.ClientFactory.Create(regKey, globalKey, 4, source)
                : source == "exchange" ? RecipientClient.ExchangeContacts.ClientFactory.Create(regKey, globalKey, 5, source)
                : source == "ldap" ? RecipientClient.LDAPContacts.ClientFactory.Create(regKey, globalKey, 6, source)
                : RecipientClient.GoogleContacts.ClientFactory.Create(regKey, globalKey, 1, source);
            if (profile == null && !client.Login(IntPtr.Zero, ref profile))
                return 1;
            var account = client.GetAccountInfo(profile);
            Console.WriteLine("{0}: {1} <{2}>", profile, account.userName, account.email);
            foreach (var entry in client.GetRecipientList(profile))
                Console.WriteLine("{0} <{1}> {2}", entry.DisplayName, entry.EmailItem.email, entry.Organization);
            return 0;
        }
    }
}
