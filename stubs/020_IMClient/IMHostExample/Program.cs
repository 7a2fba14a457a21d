// Does the part of the host's notification manager (not in this repository) for one IM share
// provider: creates it through its ClientFactory with the provider's registry keys, signs an
// account in when none is, lists the contacts (IMLogin, GetIMContactsList) and shares the
// message, file name and link to every contact of the first account (IMShare).
// Usage: IMHostExample <Provider> <message> <file name> <link>
//   Provider: Facebook, GTalk, GoogleChat, Office365, Slack or Teams.
using System;
using System.Collections.Generic;
using System.Linq;
using IMClient;
using Microsoft.Win32;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        string provider = args[0];
        var factory = typeof(Client).Assembly.GetType("IMClient." + provider + ".ClientFactory").GetMethod("Create");
        var client = (Client)factory.Invoke(null, new object[]
        {
            Registry.CurrentUser.CreateSubKey(@"Software\IMHostExample\" + provider),
            Registry.CurrentUser.CreateSubKey(@"Software\IMHostExample\Global"), 1, provider,
        });

        if (!client.IsAuthorized() && !client.Login(IntPtr.Zero))
            return 1;

        var contacts = new List<string>();
        if (!client.GetContactsList(contacts))
            return 2;
        for (int i = 0; i < contacts.Count; i += 4)
            Console.WriteLine("{0} ({1}): {2} [{3}]", contacts[i], contacts[i + 1], contacts[i + 2], contacts[i + 3]);

        if (contacts.Count == 0)
            return 0;
        string profile = contacts[0];
        var ids = Enumerable.Range(0, contacts.Count / 4).Where(i => contacts[i * 4] == profile).Select(i => contacts[i * 4 + 3]).ToList();
        bool shared = client.Share(profile, ids, args[1], args[2], args[3]);
        Console.WriteLine(shared ? "shared to " + ids.Count : "share failed");
        return shared ? 0 : 3;
    }
}
