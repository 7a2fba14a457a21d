using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SecureStringOperations;

namespace CloudStoragePicker
{
    /// <summary>
    /// Sign-in dialog of the FTP and SFTP pickers: site, user name, password and port. It hands the
    /// service's login action the nine values the services take, in order: site, user, password,
    /// port, proxy type, proxy host, proxy port, proxy user, proxy password; the passwords
    /// Base64-encoded, as the services decode them.
    /// </summary>
    internal class FTPLoginForm : DialogLoginForm
    {
        const int DefaultPort = 22;

        readonly TextBox textBoxSite = new TextBox { Name = "textBoxSite" };
        readonly TextBox textBoxUserName = new TextBox { Name = "textBoxUserName" };
        readonly TextBox textBoxPassword = new TextBox { Name = "textBoxPassword", UseSystemPasswordChar = true };
        readonly TextBox textBoxPort = new TextBox { Name = "textBoxPort", Text = DefaultPort.ToString() };
        readonly Label labelErrorMessage = new Label { Name = "labelErrorMessage", ForeColor = Color.Red, AutoSize = true };
        readonly Button buttonOK = new Button { Name = "buttonOK", Text = "OK" };
        readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

        public FTPLoginForm(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction) : base(loginAction)
        {
            Text = "Sign in";
            ClientSize = new Size(320, 200);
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
            buttonOK.Location = new Point(144, y + 25);
            buttonCancel.Location = new Point(225, y + 25);
            Controls.Add(labelErrorMessage);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            buttonOK.Click += (sender, e) => OnOK();
        }

        void OnOK()
        {
            int port;
            if (textBoxSite.Text.Trim().Length == 0 || textBoxUserName.Text.Length == 0)
            {
                labelErrorMessage.Text = "Enter the site and the user name.";
                return;
            }
            if (!int.TryParse(textBoxPort.Text, out port) || port <= 0 || port > 65535)
            {
                labelErrorMessage.Text = "Enter a port from 1 to 65535.";
                return;
            }
            LoginSecure(
                MelveRix.ToMelveRix(textBoxSite.Text.Trim()),
                MelveRix.ToMelveRix(textBoxUserName.Text),
                MelveRix.ToMelveRix(textBoxPassword.Text).ToBase64(),
                MelveRix.ToMelveRix(port.ToString()),
                MelveRix.ToMelveRix("0"),
                MelveRix.ToMelveRix(string.Empty),
                MelveRix.ToMelveRix("0"),
                MelveRix.ToMelveRix(string.Empty),
                MelveRix.ToMelveRix(string.Empty).ToBase64());
        }

        protected override void OnBeginLogin()
        {
            base.OnBeginLogin();
            labelErrorMessage.Text = string.Empty;
            buttonOK.Enabled = false;
        }

        protected override void OnEndLogin()
        {
            base.OnEndLogin();
            buttonOK.Enabled = true;
        }

        protected override void OnLoginUnauthorized()
        {
            labelErrorMessage.Text = "The user name or the password is wrong.";
        }

        protected override void OnLoginException()
        {
            labelErrorMessage.Text = LoginError.Message;
        }
    }
}
