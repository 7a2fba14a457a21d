/*
 * Sign-in dialog for CloudMe accounts, built on DialogLoginForm. It checks that both fields are
 * filled, then passes the user name and password to LoginSecure. The base class runs the service's
 * login action and, through the OnBeginLogin, OnEndLogin, OnLoginUnauthorized and OnLoginException
 * overrides here, lets the dialog lock its fields, show the outcome and clear the password for
 * another try.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SecureStringOperations;

namespace CloudStoragePicker.CloudMe
{
    /// <summary>
    /// Sign-in dialog of the CloudMe pickers: it hands the service's login action the user name
    /// and the password, in that order.
    /// </summary>
    internal class CloudMeLoginForm : DialogLoginForm
    {
        /// <summary>
        /// Controls are created as fields and positioned in the constructor, so the dialog has no
        /// designer layout.
        /// </summary>
        readonly TextBox textBoxUsername = new TextBox { Name = "textBoxUsername" };
        readonly TextBox textBoxPassword = new TextBox { Name = "textBoxPassword", UseSystemPasswordChar = true };
        readonly Label labelErrorMessage = new Label { Name = "labelErrorMessage", ForeColor = Color.Red, AutoSize = true };
        readonly Button buttonLogin = new Button { Name = "buttonLogin", Text = "Sign in" };
        /// <summary>
        /// A button with DialogResult.Cancel closes the dialog as soon as it is clicked, and the
        /// base OnFormClosed then cancels any sign-in still running.
        /// </summary>
        readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

        /// <summary>
        /// loginAction goes straight to the base class, which calls it with the values passed to
        /// LoginSecure.
        /// </summary>
        public CloudMeLoginForm(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction) : base(loginAction)
        {
            Text = Resources.CLOUDME_SHORT_DESC;
            Icon = Resources.CLOUDME_ICO;
            ClientSize = new Size(320, 140);
            Controls.Add(new Label { Text = "User name:", Location = new Point(12, 15), AutoSize = true });
            Controls.Add(new Label { Text = "Password:", Location = new Point(12, 45), AutoSize = true });
            textBoxUsername.SetBounds(100, 12, 200, 20);
            textBoxPassword.SetBounds(100, 42, 200, 20);
            labelErrorMessage.Location = new Point(12, 75);
            buttonLogin.Location = new Point(144, 100);
            buttonCancel.Location = new Point(225, 100);
            Controls.AddRange(new Control[] { textBoxUsername, textBoxPassword, labelErrorMessage, buttonLogin, buttonCancel });
            // Enter clicks the sign-in button and Escape clicks Cancel. The sign-in button has no
            // DialogResult, so the dialog stays open until a successful login sets OK.
            AcceptButton = buttonLogin;
            CancelButton = buttonCancel;
            buttonLogin.Click += (sender, e) => OnLogin();
            WzFlatUtils.InitFlatForm(this);
        }

        /// <summary>
        /// Checks the user name first, so with both fields empty only the user-name message shows.
        /// Values go to LoginSecure in the order user name, then password.
        /// </summary>
        void OnLogin()
        {
            if (textBoxUsername.Text.Length == 0)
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
            LoginSecure(MelveRix.ToMelveRix(textBoxUsername.Text), MelveRix.ToMelveRix(textBoxPassword.Text));
        }

        protected override void OnBeginLogin()
        {
            base.OnBeginLogin();
            labelErrorMessage.Text = string.Empty;
            // Cancel stays enabled, so the user can still close the dialog while the request runs.
            textBoxUsername.Enabled = textBoxPassword.Enabled = buttonLogin.Enabled = false;
        }

        protected override void OnEndLogin()
        {
            base.OnEndLogin();
            textBoxUsername.Enabled = textBoxPassword.Enabled = buttonLogin.Enabled = true;
        }

        /// <summary>
        /// Clears only the password, keeping the user name for the next try.
        /// </summary>
        protected override void OnLoginUnauthorized()
        {
            labelErrorMessage.Text = Resources.DIALOGLOGIN_INVALID_USERNAME_OR_PASSWORD;
            textBoxPassword.Clear();
            textBoxPassword.Focus();
        }

        protected override void OnLoginException()
        {
            // Shows the message of the exception stored by the base class.
            labelErrorMessage.Text = LoginError.Message;
            buttonLogin.Focus();
        }
    }
}
