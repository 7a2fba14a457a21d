/*
 * Sets up the surroundings each IM provider test runs in, and removes them again in Dispose. The
 * constructor points every name in Hosts at the HttpStandIn through IMSERVICE_<name>_BASE
 * variables, makes browser.sh executable and names it in IMCLIENT_BROWSER, sets a signed-in user
 * for each provider and starts a timer that answers open forms. Key and Create give a client its
 * own registry key under a per-instance GUID path, plus a shared Global key. The text of every
 * answered form goes into Shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IMServiceStandIn;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IMClient.Tests
{
    /// <summary>
    /// Plays the host around the providers: the service hosts point at the HTTP stand-in, the
    /// browser is the browser stand-in, each test gets its own registry key, and message boxes
    /// are answered (Yes/OK) with their text kept.
    /// </summary>
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// Each name becomes the variable IMSERVICE_&lt;name&gt;_BASE, so a new service host only
        /// needs its name added here.
        /// </summary>
        static readonly string[] Hosts = { "GOOGLE_ACCOUNTS", "GOOGLEAPIS", "GOOGLE_CHAT", "GOOGLE_PEOPLE", "MS_LOGIN", "GRAPH", "SLACK", "FACEBOOK", "VENDOR_SERVER" };

        public readonly HttpStandIn Http = new HttpStandIn();
        /// <summary>
        /// Added to under a lock, since the adds run in the callbacks the timer queues with
        /// BeginInvoke.
        /// </summary>
        public readonly List<string> Shown = new List<string>();
        /// <summary>
        /// A new GUID for each Host, so a test's registry values start empty and are deleted as one
        /// tree in Dispose.
        /// </summary>
        readonly string _keyPath = @"Software\IMClientTests\" + Guid.NewGuid().ToString("N");
        readonly System.Threading.Timer _answer;

        public Host()
        {
            foreach (var host in Hosts)
                Environment.SetEnvironmentVariable("IMSERVICE_" + host + "_BASE", Http.BaseAddress);
            string browser = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser.sh");
            // WaitForExit makes sure the script is executable before any client can start it.
            System.Diagnostics.Process.Start("chmod", "+x \"" + browser + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("IMCLIENT_BROWSER", browser);
            Http.Me["slack"] = new Person { Id = "U0ME", Name = "Meg Ryan", FirstName = "Meg", LastName = "Ryan", Email = "meg@slack.example" };
            Http.Me["google"] = new Person { Id = "111", Name = "Gail Gee", Email = "gail@gmail.example" };
            Http.Me["microsoft"] = new Person { Id = "m-1", Name = "Mia Soft", Email = "mia@contoso.example" };
            // Fires after 100 ms and then every 100 ms on a thread-pool thread; Answer leaves the
            // UI work to each form's own thread through BeginInvoke.
            _answer = new System.Threading.Timer(_ => Answer(), null, 100, 100);
        }

        public RegistryKey Key(string provider)
        {
            return Registry.CurrentUser.CreateSubKey(_keyPath + "\\" + provider);
        }

        public Client Create(Func<RegistryKey, RegistryKey, int, string, Client> create, string provider)
        {
            // The factory gets the provider's key, the shared Global key, 1 and the provider name,
            // in that order.
            return create(Key(provider), Key("Global"), 1, provider);
        }

        /// <summary>
        /// Clicks Yes (or OK) in each open message box, or closes other windows, keeping their text.
        /// </summary>
        void Answer()
        {
            // ToList copies OpenForms first, since clicking or closing a form changes that
            // collection.
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.BeginInvoke((Action)(() =>
                {
                    // The private field msgbox_text is read by reflection when the form has one;
                    // any other form gives its title instead.
                    var field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    lock (Shown) Shown.Add(field != null ? (string)field.GetValue(form) : form.Text);
                    var buttons = Controls(form).OfType<Button>().ToList();
                    // '&' is dropped so that mnemonic captions such as &Yes still match; Yes is
                    // chosen over OK when a form has both.
                    var button = buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "OK");
                    if (button != null) button.PerformClick(); else form.Close();
                }));
            }
        }

        static IEnumerable<Control> Controls(Control parent)
        {
            // Walks the control tree depth first, each parent before its children, so buttons
            // nested in panels are found too.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var inner in Controls(c)) yield return inner;
            }
        }

        public void Dispose()
        {
            // The timer is stopped first so that no new answer starts while the server and the key
            // are being removed.
            _answer.Dispose();
            Http.Dispose();
            // Passing false means no error when the key tree was never created.
            Registry.CurrentUser.DeleteSubKeyTree(_keyPath, false);
        }
    }
}
