// Runs the contact sources' stand-ins on their own, for the host example: the web services with
// two people, an Exchange mailbox with one contact and the slapd directory. Prints the settings to
// export (NAME=value) on its output and the values the sign-in dialogs ask for on its error
// output; serves until its input ends.
using System;

namespace ContactsStandIn
{
    static class Program
    {
        static void Main()
        {
            using (var web = new ContactsServer())
            using (var ews = new EwsServer())
            using (var slapd = new Slapd())
            {
                web.People.Add(new Person { Id = "p1", First = "Ann", Last = "Lee", Email = "ann@acme.com", Company = "Acme", Phone = "555-1" });
                web.People.Add(new Person { Id = "p2", First = "Bob", Last = "Stone", Email = "bob@globex.com", Company = "Globex", Phone = "555-2" });
                ews.Folders[0].Contacts.Add(new EwsContact { Id = "c1", GivenName = "Ann", Surname = "Lee", CompanyName = "Acme", Emails = new[] { "ann@acme.com" } });
                for (int i = 0; i < ContactsServer.Prefixes.GetLength(0); i++)
                    Console.WriteLine(ContactsServer.Prefixes[i, 0] + "=" + web.BaseUrl + ContactsServer.Prefixes[i, 1]);
                Console.WriteLine("RECIPIENTS_EXCHANGE_AUTODISCOVER_URL=" + ews.BaseUrl);
                Console.Error.WriteLine("exchange sign-in: user {0}, password {1}", ews.Mailbox, ews.Password);
                Console.Error.WriteLine("ldap sign-in: server {0}, base DN example.test, user jdoe, password secret", slapd.Server);
                Console.In.ReadToEnd();
            }
        }
    }
}
