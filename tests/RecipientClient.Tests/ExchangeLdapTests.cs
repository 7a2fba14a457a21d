/*
 * Signs in the Exchange and LDAP clients through their sign-in dialogs, then lists contacts, reads
 * the account and signs out. Login blocks until its dialog closes, so each test starts
 * AnswerSignIn on a pool thread first; it polls for the dialog, fills it in and presses OK while
 * OnUiThread runs Login on one long-lived STA thread. The constructor points Exchange autodiscover
 * at a local EWS server through an environment variable. Registry keys go under a unique HKCU
 * subkey that Dispose deletes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ContactsStandIn;
using Microsoft.Win32;
using Xunit;

namespace RecipientClient.Tests
{
    public class ExchangeLdapTests : IDisposable
    {
        readonly string _keyPath = @"Software\RecipientClientTests\" + Guid.NewGuid().ToString("N");
        readonly EwsServer _ews = new EwsServer();

        public ExchangeLdapTests()
        {
            // Set before any client is created, for every test in this class.
            Environment.SetEnvironmentVariable("RECIPIENTS_EXCHANGE_AUTODISCOVER_URL", _ews.BaseUrl);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_keyPath, false);
            _ews.Dispose();
        }

        /// <summary>
        /// CreateSubKey also opens a key that already exists, so "Global" can be requested more
        /// than once.
        /// </summary>
        RegistryKey Key(string name) => Registry.CurrentUser.CreateSubKey(_keyPath + @"\" + name);

        [Fact]
        public void Exchange_SignsInListsContactsOfEveryFolderAndGroupAndSignsOut()
        {
            _ews.Folders[0].Contacts.Add(new EwsContact { Id = "c1", GivenName = "Ann", Surname = "Lee", CompanyName = "Acme", Emails = new[] { "ann@acme.com" } });
            _ews.Folders[0].Groups.Add(new EwsGroup { Id = "g1", DisplayName = "Team", MemberIds = new[] { "c2" } });
            // Builds a two-level folder chain, Partners then Globex, so Bob's contact sits two
            // folders below the first folder.
            _ews.Folders.Add(new EwsFolder { Id = "f1", DisplayName = "Partners", ParentId = "contacts" });
            _ews.Folders.Add(new EwsFolder { Id = "f2", DisplayName = "Globex", ParentId = "f1" });
            _ews.Folders[2].Contacts.Add(new EwsContact { Id = "c2", GivenName = "Bob", Surname = "Stone", Emails = new[] { "bob@globex.com", "bob@globex.com" } });
            var client = ExchangeContacts.ClientFactory.Create(Key("Exchange"), Key("Global"), 5, "Exchange");

            string profile = null;
            var dialog = AnswerSignIn(_ews.Mailbox, _ews.Password, "");
            Assert.True(OnUiThread(() => client.Login(IntPtr.Zero, ref profile)));
            // A null answer means the dialog closed without showing an error.
            Assert.Null(dialog.Result);
            Assert.Equal(_ews.Mailbox, profile);

            var entries = client.GetRecipientList(profile);
            Assert.Equal(new[] { "ann@acme.com", "bob@globex.com", "bob@globex.com" }, entries.Select(e => e.EmailItem.email));
            // Display names come out as "Last, First".
            Assert.Equal("Lee, Ann", entries[0].DisplayName);

            client.Logout(profile);
            Assert.Empty(client.Profiles);
        }

        [Fact]
        public void Exchange_AddressWithABarListsContactsWithTheStoredSignIn()
        {
            // A mailbox address containing "|" must still work with the sign-in stored for it.
            _ews.Mailbox = "own|er@contoso.test";
            _ews.Folders[0].Contacts.Add(new EwsContact { Id = "c1", GivenName = "Ann", Surname = "Lee", Emails = new[] { "ann@acme.com" } });
            var client = ExchangeContacts.ClientFactory.Create(Key("Exchange"), Key("Global"), 5, "Exchange");

            string profile = null;
            var dialog = AnswerSignIn(_ews.Mailbox, _ews.Password, "");
            Assert.True(OnUiThread(() => client.Login(IntPtr.Zero, ref profile)));
            Assert.Null(dialog.Result);

            Assert.Equal(new[] { "ann@acme.com" }, client.GetRecipientList(profile).Select(e => e.EmailItem.email));
        }

        [Fact]
        public void Exchange_WrongPasswordIsToldInTheDialogAndNothingIsStored()
        {
            var client = ExchangeContacts.ClientFactory.Create(Key("Exchange"), Key("Global"), 5, "Exchange");
            string profile = null;
            var dialog = AnswerSignIn(_ews.Mailbox, "wrong", "");
            Assert.False(OnUiThread(() => client.Login(IntPtr.Zero, ref profile)));
            // The dialog shows the error and stays open; AnswerSignIn then cancels it, so Login
            // returns false and stores nothing.
            Assert.Equal("The user name or password is incorrect.", dialog.Result);
            Assert.Null(profile);
            Assert.Empty(client.Profiles);
        }

        [Fact]
        public void Ldap_SignsInAtServerWithPortListsContactsAndTellsTheAccountWithTheStoredSignIn()
        {
            using (var slapd = new Slapd())
            {
                var client = LDAPContacts.ClientFactory.Create(Key("LDAP"), Key("Global"), 6, "LDAP");
                string profile = null;
                var dialog = AnswerSignIn(slapd.Server, "example.test", "jdoe", "secret");
                Assert.True(OnUiThread(() => client.Login(IntPtr.Zero, ref profile)));
                Assert.Null(dialog.Result);
                Assert.Equal("jdoe@example.test", profile);

                var entries = client.GetRecipientList(profile);
                Assert.Equal(new[] { "ann@acme.test", "bob@globex.test", "bob.stone@globex.test" }, entries.Select(e => e.EmailItem.email));
                Assert.Contains(entries, e => e.DisplayName == "Lee, Ann");
                Assert.Equal("jdoe@example.test", client.GetAccountInfo(profile).email);
            }
        }

        /// <summary>
        /// The host's UI thread: sign-ins run on this one thread, as in the program (Mono's
        /// WinForms hands posted work to the first thread that made a window).
        /// </summary>
        static readonly BlockingCollection<Action> UiThread = StartUiThread();

        static BlockingCollection<Action> StartUiThread()
        {
            // Work queued here runs in order on a single consumer thread.
            var work = new BlockingCollection<Action>();
            // A background thread, so it does not keep the test process alive after the run.
            var thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            // STA is set before Start, as WinForms requires for its windows.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        internal static T OnUiThread<T>(Func<T> call)
        {
            // The TaskCompletionSource carries the value or the exception back to the calling
            // thread.
            var result = new TaskCompletionSource<T>();
            UiThread.Add(() =>
            {
                try { result.SetResult(call()); }
                catch (Exception exception) { result.SetException(exception); }
            });
            // Blocks the caller until the action has run; an exception thrown on the UI thread is
            // rethrown here, failing the test.
            return result.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Closes each message box (Mono's) as its user would, keeping its text, until disposed.
        /// </summary>
        internal sealed class MessageBoxes : IDisposable
        {
            /// <summary>
            /// Filled on the UI thread and read by the test, so additions are made under a lock on
            /// the list.
            /// </summary>
            public readonly List<string> Shown = new List<string>();
            readonly System.Threading.Timer _timer;

            public MessageBoxes()
            {
                // Checks every 100 ms, starting 100 ms after creation, until disposed.
                _timer = new System.Threading.Timer(_ =>
                {
                    // Mono's message boxes are found by the type name "MessageBoxForm"; ToArray
                    // takes a snapshot before any box closes.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                        box.BeginInvoke((Action)(() =>
                        {
                            // A box may be queued by two ticks before it closes; an invisible one
                            // is skipped, so its text is recorded only once.
                            if (!box.Visible)
                                return;
                            // The text is read by reflection from the private field "msgbox_text".
                            lock (Shown) Shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                            box.Close();
                        }));
                }, null, 100, 100);
            }

            public void Dispose() => _timer.Dispose();
        }

        /// <summary>
        /// Answers the next sign-in dialog as its user would: types the values and presses OK; when
        /// the dialog tells an error instead of closing, the user reads it (returned) and cancels.
        /// </summary>
        static Task<string> AnswerSignIn(params string[] values)
        {
            return Task.Run(() =>
            {
                DialogLoginForm form = null;
                // Waits up to 600 × 50 ms, that is 30 seconds, for a visible dialog with a handle.
                for (int i = 0; i < 600 && form == null; i++)
                {
                    Thread.Sleep(50);
                    form = Application.OpenForms.OfType<DialogLoginForm>().FirstOrDefault(f => f.IsHandleCreated && f.Visible);
                }
                Label error = null;
                form.Invoke((Action)(() =>
                {
                    // Values fill the text boxes in Controls order, so callers pass them in that
                    // order.
                    var boxes = form.Controls.OfType<TextBox>().ToArray();
                    for (int i = 0; i < values.Length; i++)
                        boxes[i].Text = values[i];
                    // The error label is the only red one on the form.
                    error = form.Controls.OfType<Label>().Single(label => label.ForeColor == Color.Red);
                    ((Button)form.AcceptButton).PerformClick();
                }));
                // After OK, polls for up to 30 seconds for the dialog either to close or to show
                // an error.
                for (int i = 0; i < 600; i++)
                {
                    Thread.Sleep(50);
                    string text = null;
                    try
                    {
                        // While the form is disabled the text is not read, so an earlier error is
                        // not taken as the answer. Invoke throws once the form has closed.
                        form.Invoke((Action)(() => text = form.Enabled ? error.Text : null));
                    }
                    catch (Exception)
                    {
                        return null;    // closed: signed in
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Cancels so Login returns false.
                        form.Invoke((Action)(() => ((Button)form.CancelButton).PerformClick()));
                        return text;
                    }
                }
                return "the dialog neither closed nor told an error";
            });
        }
    }
}
