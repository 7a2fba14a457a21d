/*
 * Shows a sign-in dialog and hands what the user typed to the login action the base form holds.
 * The constructor stacks four labelled boxes 30 pixels apart and puts the error label and the
 * buttons below them. The proxy button opens the proxy dialog, and its values stay on the form
 * between openings. OK checks the boxes and then calls LoginSecure. The base login hooks clear or
 * set the error text and turn the OK button off and on.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudStoragePicker.FTP;
using Renci.SshNet;
using SecureStringOperations;

namespace CloudStoragePicker
{
    /// <summary>
    /// Sign-in dialog of the FTP and SFTP pickers: site, user name, password and port (the
    /// protocol's own port to start with), and the proxy chosen in the proxy dialog. It hands the
    /// service's login action the nine values the services take, in order: site, user, password,
    /// port, proxy type, proxy host, proxy port, proxy user, proxy password; the passwords
    /// Base64-encoded, as the services decode them.
    /// </summary>
    internal class FTPLoginForm : DialogLoginForm
    {
        /// <summary>
        /// Callers that omit defaultPort get this value in the port box.
        /// </summary>
        const int SftpPort = 22;

        readonly TextBox textBoxSite = new TextBox { Name = "textBoxSite" };
        readonly TextBox textBoxUserName = new TextBox { Name = "textBoxUserName" };
        readonly TextBox textBoxPassword = new TextBox { Name = "textBoxPassword", UseSystemPasswordChar = true };
        readonly TextBox textBoxPort = new TextBox { Name = "textBoxPort" };
        readonly Button buttonProxy = new Button { Name = "buttonProxy", Text = "Proxy...", AutoSize = true };
        readonly Label labelErrorMessage = new Label { Name = "labelErrorMessage", ForeColor = Color.Red, AutoSize = true };
        readonly Button buttonOK = new Button { Name = "buttonOK", Text = "OK" };
        readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

        ProxyTypes _proxyType = ProxyTypes.None;
        string _proxyHost = string.Empty;
        int _proxyPort;
        string _proxyUserName = string.Empty;
        /// <summary>
        /// The proxy password is kept encoded from the start, and OnOK passes it on unchanged, so
        /// what the proxy dialog returns in ProxyPassword reaches the service as it stands.
        /// </summary>
        MelveRix _proxyPassword = MelveRix.ToMelveRix(string.Empty).ToBase64();

        public FTPLoginForm(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction, int defaultPort = SftpPort) : base(loginAction)
        {
            Text = "Sign in";
            textBoxPort.Text = defaultPort.ToString();
            ClientSize = new Size(320, 200);
            // Each row adds 30, so after the four rows y is 132. The error label sits at 132 and
            // the buttons at 157, inside the 200-pixel client area.
            int y = 12;
            foreach (var row in new[] { Tuple.Create("Site:", textBoxSite), Tuple.Create("User name:", textBoxUserName), Tuple.Create("Password:", textBoxPassword), Tuple.Create("Port:", textBoxPort) })
            {
                Controls.Add(new Label { Text = row.Item1, Location = new Point(12, y + 3), AutoSize = true });
                row.Item2.Location = new Point(100, y);
                row.Item2.Width = 200;
                Controls.Add(row.Item2);
                y += 30;
            }
            labelErrorMessage.Location = new Point(12, y);
            buttonProxy.Location = new Point(12, y + 25);
            buttonOK.Location = new Point(144, y + 25);
            buttonCancel.Location = new Point(225, y + 25);
            Controls.Add(labelErrorMessage);
            Controls.Add(buttonProxy);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            // Enter runs OnOK. Escape or Cancel closes the dialog with DialogResult.Cancel, which
            // DialogAuthenticateSecure turns into a cancelled task.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // buttonOK sets no DialogResult, so a click only runs OnOK and never closes the dialog
            // by itself.
            buttonOK.Click += (sender, e) => OnOK();
            buttonProxy.Click += (sender, e) => SetUpProxy();
        }

        /// <summary>
        /// The proxy dialog, opened on the proxy chosen so far; its values are kept once it closes
        /// with OK.
        /// </summary>
        void SetUpProxy()
        {
            // The dialog opens on the current proxy values, so reopening it shows the earlier
            // choice.
            using (var form = new FTPProxySetupForm(_proxyType, _proxyHost, _proxyPort, _proxyUserName, _proxyPassword))
            {
                // If the dialog is cancelled or closed, the earlier proxy values stay as they
                // were.
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                _proxyType = form.ProxyTypes;
                _proxyHost = form.ProxyHost;
                _proxyPort = form.ProxyPort;
                _proxyUserName = form.ProxyUserName;
                _proxyPassword = form.ProxyPassword;
            }
        }

        void OnOK()
        {
            int port;
            // Only the site is trimmed before this check, so a user name of spaces passes. The
            // password may be empty.
            if (textBoxSite.Text.Trim().Length == 0 || textBoxUserName.Text.Length == 0)
            {
                labelErrorMessage.Text = "Enter the site and the user name.";
                return;
            }
            // "abc", "0" and "70000" are rejected here, while " +21 " parses to 21 and passes.
            if (!int.TryParse(textBoxPort.Text, out port) || port <= 0 || port > 65535)
            {
                labelErrorMessage.Text = "Enter a port from 1 to 65535.";
                return;
            }
            // The values must keep the nine-value order. The port is rebuilt from the parsed
            // number, so "021" is sent as "21". The proxy port is sent as 0 when no proxy was set.
            LoginSecure(
                MelveRix.ToMelveRix(textBoxSite.Text.Trim()),
                MelveRix.ToMelveRix(textBoxUserName.Text),
                MelveRix.ToMelveRix(textBoxPassword.Text).ToBase64(),
                MelveRix.ToMelveRix(port.ToString()),
                MelveRix.ToMelveRix(((int)_proxyType).ToString()),
                MelveRix.ToMelveRix(_proxyHost),
                MelveRix.ToMelveRix(_proxyPort.ToString()),
                MelveRix.ToMelveRix(_proxyUserName),
                _proxyPassword);
        }

        protected override void OnBeginLogin()
        {
            base.OnBeginLogin();
            labelErrorMessage.Text = string.Empty;
            // With OK turned off, neither OK nor Enter can start a second login while one is
            // running.
            buttonOK.Enabled = false;
        }

        protected override void OnEndLogin()
        {
            base.OnEndLogin();
            // The user can correct the values and try again.
            buttonOK.Enabled = true;
        }

        protected override void OnLoginUnauthorized()
        {
            // This message stays until the next OnBeginLogin clears it.
            labelErrorMessage.Text = "The user name or the password is wrong.";
        }

        protected override void OnLoginException()
        {
            labelErrorMessage.Text = LoginError.Message;
        }
    }
}
