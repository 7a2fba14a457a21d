// Stands in for a directory server for the LDAP contact source: Debian's OpenLDAP slapd, started
// on a free loopback port over a temp directory of its own with the attributes the source searches by.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ContactsStandIn
{
    /// <summary>
    /// An OpenLDAP server on a loopback port over a directory of its own: an account (jdoe,
    /// password secret) and contacts, with the directory attributes the source searches by.
    /// </summary>
    public sealed class Slapd : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "slapd-" + Guid.NewGuid().ToString("N"));
        readonly Process _process;

        public Slapd()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "db"));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = "127.0.0.1:" + port;
            // Shapes the entries like Active Directory, but objectCategory here is a plain
            // case-insensitive string, so a filter such as objectCategory=person matches only the
            // literal stored value; Active Directory holds a DN in objectCategory and also accepts
            // the class's short name in filters.
            File.WriteAllText(Path.Combine(_dir, "test.schema"), string.Join("\n",
                "attributetype ( 1.3.6.1.4.1.4203.666.11.99.1 NAME 'sAMAccountName' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )",
                "attributetype ( 1.3.6.1.4.1.4203.666.11.99.2 NAME 'objectCategory' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )",
                "attributetype ( 1.3.6.1.4.1.4203.666.11.99.3 NAME 'company' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )",
                "objectclass ( 1.3.6.1.4.1.4203.666.11.99.4 NAME 'user' SUP inetOrgPerson STRUCTURAL MAY ( sAMAccountName $ objectCategory ) )",
                "objectclass ( 1.3.6.1.4.1.4203.666.11.99.5 NAME 'contact' SUP inetOrgPerson STRUCTURAL MAY ( objectCategory $ company ) )", ""));
            File.WriteAllText(Path.Combine(_dir, "slapd.conf"), string.Join("\n",
                "include /etc/ldap/schema/core.schema", "include /etc/ldap/schema/cosine.schema", "include /etc/ldap/schema/inetorgperson.schema",
                "include " + Path.Combine(_dir, "test.schema"), "pidfile " + Path.Combine(_dir, "slapd.pid"),
                "modulepath /usr/lib/ldap", "moduleload back_mdb", "database mdb", "suffix \"dc=example,dc=test\"",
                "directory " + Path.Combine(_dir, "db"), "access to attrs=userPassword by anonymous auth by * none", "access to * by * read", ""));
            File.WriteAllText(Path.Combine(_dir, "data.ldif"), string.Join("\n",
                "dn: dc=example,dc=test", "objectClass: dcObject", "objectClass: organization", "o: Example", "dc: example", "",
                "dn: cn=John Doe,dc=example,dc=test", "objectClass: user", "cn: John Doe", "sn: Doe", "givenName: John", "displayName: John Doe",
                "mail: jdoe@example.test", "sAMAccountName: jdoe", "objectCategory: person", "userPassword: secret", "",
                "dn: cn=Ann Lee,dc=example,dc=test", "objectClass: contact", "cn: Ann Lee", "sn: Lee", "givenName: Ann", "mail: ann@acme.test",
                "company: Acme", "objectCategory: contact", "",
                "dn: cn=Bob Stone,dc=example,dc=test", "objectClass: contact", "cn: Bob Stone", "sn: Stone", "mail: bob@globex.test",
                "mail: bob.stone@globex.test", "objectCategory: contact", ""));
            Run("/usr/sbin/slapadd", "-f slapd.conf -l data.ldif").WaitForExit();
            _process = Run("/usr/sbin/slapd", "-f slapd.conf -h ldap://" + Server + "/ -d 0");
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Server { get; private set; }

        Process Run(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardError = true });
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_dir, true);
        }
    }
}
