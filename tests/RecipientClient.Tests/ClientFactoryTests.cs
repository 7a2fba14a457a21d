/*
 * Drives the Google and Outlook recipient clients against a local contacts server. Each test keeps
 * its registry keys under a unique HKCU subkey, which Dispose removes along with the server. The
 * constructor points the clients at that server through SetEnvironment and seeds one person. The
 * Google test stores a protected refresh token as a prior sign-in would have, then lists
 * recipients, reads the account and signs out. The Outlook test signs in twice on the shared UI
 * thread, first with no browser on PATH, then with an xdg-open script that completes the sign-in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ContactsStandIn;
using Microsoft.Win32;
using Xunit;

namespace RecipientClient.Tests
{
    public class ClientFactoryTests : IDisposable
    {
        readonly ContactsServer _server = new ContactsServer();
        /// <summary>
        /// The Guid keeps each test's keys apart from other runs.
        /// </summary>
        readonly string _keyPath = @"Software\RecipientClientTests\" + Guid.NewGuid().ToString("N");

        public ClientFactoryTests()
        {
            _server.SetEnvironment();
            _server.People.Add(new Person { Id = "p1", First = "Ann", Last = "Lee", Email = "ann@acme.com", Company = "Acme", Phone = "555-1" });
        }

        public void Dispose()
        {
            // Passing false means an already missing subkey tree does not throw.
            Registry.CurrentUser.DeleteSubKeyTree(_keyPath, false);
            _server.Dispose();
        }

        [Fact]
        public void Google_StoredProfileListsRecipientsAndSignsOut()
        {
            // The host's registry keys, with a profile signed in earlier (token under DPAPI).
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(_keyPath + @"\Google");
            RegistryKey globalKey = Registry.CurrentUser.CreateSubKey(_keyPath + @"\Global");
            string refreshToken = _server.IssueRefreshToken();
            using (var profile = regKey.CreateSubKey(@"Profiles\owner@example.org"))
                profile.SetValue("SecureToken", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(refreshToken), null, DataProtectionScope.CurrentUser)));

            var client = GoogleContacts.ClientFactory.Create(regKey, globalKey, 3, "Google");
            Assert.Equal(new[] { "owner@example.org" }, client.Profiles);

            var entries = client.GetRecipientList("owner@example.org");
            Assert.Equal("ann@acme.com", Assert.Single(entries).EmailItem.email);
            Assert.Equal("owner@example.org", client.GetAccountInfo("owner@example.org").email);

            client.Logout("owner@example.org");
            // Logout revokes the token at the server and also removes the profile from the client
            // and the registry.
            Assert.True(_server.IsRevoked(refreshToken));
            Assert.Empty(client.Profiles);
            Assert.Null(regKey.OpenSubKey(@"Profiles\owner@example.org"));
        }

        [Fact]
        public void Outlook_AFailedBrowserOpenIsToldAndFreesTheCallbackPortForTheBrowserSignIn()
        {
            var client = OutlookContacts.ClientFactory.Create(Registry.CurrentUser.CreateSubKey(_keyPath + @"\Outlook"), Registry.CurrentUser.CreateSubKey(_keyPath + @"\Global"), 2, "Outlook");
            string browser = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser");
            string path = Environment.GetEnvironmentVariable("PATH");
            string profile = null;

            using (var boxes = new ExchangeLdapTests.MessageBoxes())
            {
                // No browser can be opened: the sign-in ends and says so in a box with no owner window.
                Environment.SetEnvironmentVariable("PATH", Path.Combine(browser, "none"));
                Assert.False(ExchangeLdapTests.OnUiThread(() => client.Login(IntPtr.Zero, ref profile)));

                // The browser (xdg-open) follows the sign-in back to Outlook's fixed callback port, free again.
                Process.Start("/bin/chmod", "+x \"" + Path.Combine(browser, "xdg-open") + "\"").WaitForExit();
                // Uses ":" as the separator, as Unix PATH does, and puts the script's folder first
                // so it is found before any other xdg-open.
                Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
                Assert.True(ExchangeLdapTests.OnUiThread(() => client.Login(IntPtr.Zero, ref profile)), string.Join("; ", boxes.Shown));
                // Exactly one box was shown, from the first attempt. The second sign-in succeeding
                // shows that the failed attempt left the callback port free.
                Assert.StartsWith("Sign-in failed: ", Assert.Single(boxes.Shown));
            }
            Assert.Equal("owner@example.org", profile);
            Assert.Equal("owner@example.org", client.GetAccountInfo(profile).email);
        }
    }
}
