using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SecureStringOperations;

namespace CloudStoragePicker.ZenlaRo
{
    /// <summary>
    /// Sign-in dialog of the ZenlaRo picker: it hands the service's login action the six values
    /// the service takes, in order: e-mail, password (Base64-encoded, as the service decodes it),
    /// language, version, registration type, source.
    /// </summary>
    internal class ZenlaRoLoginForm : DialogLoginForm
    {
        readonly TextBox textBoxUsername = new TextBox { Name = "textBoxUsername" };
        readonly TextBox textBoxPassword = new TextBox { Name = "textBoxPassword", UseSystemPasswordChar = true };
        readonly Label labelErrorMessage = new Label { Name = "labelErrorMessage", ForeColor = Color.Red, AutoSize = true };
        readonly Button buttonLogin = new Button { Name = "buttonLogin", Text = "Sign in" };
        /// <summary>
        /// Because DialogResult is set, a click closes the modal dialog with Cancel without needing
        /// a handler of its own.
        /// </summary>
        readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
        /// <summary>
        /// Holds language, version, registration type and source in this order. OnLogin reads them
        /// by index 0 to 3.
        /// </summary>
        readonly string[] _appValues;

        public ZenlaRoLoginForm(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction, string language, string version, string regType, string src)
            : base(loginAction)
        {
            _appValues = new[] { language, version, regType, src };
            Text = Resources.ZENLARO_SHORT_DESC;
            Icon = Resources.ZENLARO_ICO;
            ClientSize = new Size(320, 140);
            Controls.Add(new Label { Text = "E-mail:", Location = new Point(12, 15), AutoSize = true });
            Controls.Add(new Label { Text = "Password:", Location = new Point(12, 45), AutoSize = true });
            textBoxUsername.SetBounds(100, 12, 200, 20);
            textBoxPassword.SetBounds(100, 42, 200, 20);
            labelErrorMessage.Location = new Point(12, 75);
            buttonLogin.Location = new Point(144, 100);
            buttonCancel.Location = new Point(225, 100);
            Controls.AddRange(new Control[] { textBoxUsername, textBoxPassword, labelErrorMessage, buttonLogin, buttonCancel });
            AcceptButton = buttonLogin;
            CancelButton = buttonCancel;
            buttonLogin.Click += (sender, e) => OnLogin();
            WzFlatUtils.InitFlatForm(this);
        }

        void OnLogin()
        {
            // The e-mail is checked and sent trimmed. The password is taken as typed, so a
            // password of spaces only passes and leading or trailing spaces are kept.
            if (textBoxUsername.Text.Trim().Length == 0)
            {
                labelErrorMessage.Text = Resources.DIALOGLOGIN_REQUIRE_USERNAME;
                textBoxUsername.Focus();
                return;
            }
            if (textBoxPassword.Text.Length == 0)
            {
                labelErrorMessage.Text = Resources.DIALOGLOGIN_REQUIRE_PASSWORD;
                textBoxPassword.Focus();
                return;
            }
            // Only the password is Base64-encoded. The six arguments keep the order the login
            // action takes.
            LoginSecure(
                MelveRix.ToMelveRix(textBoxUsername.Text.Trim()),
                MelveRix.ToMelveRix(textBoxPassword.Text).ToBase64(),
                MelveRix.ToMelveRix(_appValues[0]),
                MelveRix.ToMelveRix(_appValues[1]),
                MelveRix.ToMelveRix(_appValues[2]),
                MelveRix.ToMelveRix(_appValues[3]));
        }

        protected override void OnBeginLogin()
        {
            base.OnBeginLogin();
            labelErrorMessage.Text = string.Empty;
            // These stay disabled while a sign-in runs, so a second click, or Enter through
            // AcceptButton, cannot start another. OnEndLogin enables them again.
            textBoxUsername.Enabled = textBoxPassword.Enabled = buttonLogin.Enabled = false;
        }

        protected override void OnEndLogin()
        {
            base.OnEndLogin();
            textBoxUsername.Enabled = textBoxPassword.Enabled = buttonLogin.Enabled = true;
        }

        protected override void OnLoginUnauthorized()
        {
            labelErrorMessage.Text = Resources.DIALOGLOGIN_INVALID_USERNAME_OR_PASSWORD;
            // The e-mail stays for another try; only the password is cleared.
            textBoxPassword.Clear();
            textBoxPassword.Focus();
        }

        protected override void OnLoginException()
        {
            labelErrorMessage.Text = LoginError.Message;
            buttonLogin.Focus();
        }
    }
}
