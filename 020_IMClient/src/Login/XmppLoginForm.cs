/*
 * Builds a two-column sign-in dialog of label and input rows for an XMPP account, with a status
 * line and OK and Cancel below. OK gathers the rows into strings and passes them to the base
 * form's Login, which runs the sign-in action. The overrides change the status line and the OK
 * button as the sign-in starts, ends, is refused or fails.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IMClient.Properties;
using SecureStringOperations;

namespace IMClient.Login
{
    /// <summary>
    /// The sign-in dialog of an XMPP account: it hands the service its twelve fields in this
    /// order: user, password, domain, server, port, resource, SSL ("1", or empty for off), proxy
    /// type (0 none, 1 SOCKS4, 2 SOCKS5), proxy host, proxy port, proxy user, proxy password.
    /// </summary>
    class XmppLoginForm : DialogLoginForm
    {
        /// <summary>
        /// One slot per field position; slots 6 and 7 stay null because the SSL check box and the
        /// proxy type list fill those rows.
        /// </summary>
        readonly TextBox[] _fields = new TextBox[12];
        readonly CheckBox _ssl = new CheckBox { AutoSize = true };
        readonly ComboBox _proxyType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        readonly Label _status = new Label { AutoSize = true, ForeColor = Color.Firebrick, MaximumSize = new Size(360, 0) };
        readonly Button _ok = new Button { Text = "OK" };
        readonly Button _cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public XmppLoginForm(Func<string[], CancellationToken, Task<MelveRix>> loginAction)
            : base(loginAction)
        {
            Text = Resources.XMPP_LOGIN_TITLE;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            // labels[i] is read for i from 0 to 11, so the resource must split into at least
            // twelve parts or building the form throws.
            var labels = Resources.XMPP_LOGIN_FIELDS.Split('|');
            _proxyType.Items.AddRange(new object[] { "None", "SOCKS4", "SOCKS5" });
            // The list index is the proxy type number sent to the service, so starting at 0 means
            // no proxy unless the user picks one.
            _proxyType.SelectedIndex = 0;
            // With two columns the table fills row by row, so each label is followed by its own
            // control on the same row.
            for (int i = 0; i < 12; i++)
            {
                table.Controls.Add(new Label { Text = labels[i], AutoSize = true, Anchor = AnchorStyles.Left });
                if (i == 6)
                {
                    table.Controls.Add(_ssl);
                    continue;
                }
                if (i == 7)
                {
                    table.Controls.Add(_proxyType);
                    continue;
                }
                // Positions 1 and 11 are the password and the proxy password, so only those boxes
                // mask what is typed.
                _fields[i] = new TextBox { Width = 220, UseSystemPasswordChar = i == 1 || i == 11 };
                table.Controls.Add(_fields[i]);
            }
            // The port starts at 5222 so a user with the common XMPP port can leave it unchanged.
            _fields[4].Text = "5222";
            table.Controls.Add(_status);
            table.SetColumnSpan(_status, 2);
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(_cancel);
            buttons.Controls.Add(_ok);
            table.Controls.Add(buttons);
            table.SetColumnSpan(buttons, 2);
            Controls.Add(table);
            AcceptButton = _ok;
            CancelButton = _cancel;
            // The SSL box becomes "1" or an empty string, and the selected proxy row becomes its
            // digit, e.g. SOCKS5 at index 2 gives "2".
            _ok.Click += (s, e) => Login(
                _fields[0].Text, _fields[1].Text, _fields[2].Text, _fields[3].Text, _fields[4].Text, _fields[5].Text,
                _ssl.Checked ? "1" : string.Empty, _proxyType.SelectedIndex.ToString(),
                _fields[8].Text, _fields[9].Text, _fields[10].Text, _fields[11].Text);
        }

        protected override void OnBeginLogin()
        {
            // Clears the previous error text and disables OK until OnEndLogin turns it back on.
            _status.Text = string.Empty;
            _ok.Enabled = false;
        }

        protected override void OnEndLogin()
        {
            _ok.Enabled = true;
        }

        protected override void OnLoginUnauthorized()
        {
            _status.Text = Resources.ERROR_UNAUTHORIZED;
        }

        protected override void OnLoginException(Exception e)
        {
            // The status line shows the same mapped text as the other steps, e.g. a WebException
            // gives the network message.
            _status.Text = Client.ConvertException(e);
        }
    }
}
