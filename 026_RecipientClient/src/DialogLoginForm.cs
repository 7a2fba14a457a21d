using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SecureStringOperations;

namespace RecipientClient
{
    /// <summary>
    /// A login dialog of labelled fields. OK runs the source's login action with the field values;
    /// the dialog closes when it succeeds and shows the error when it fails.
    /// </summary>
    public class DialogLoginForm : Form
    {
        private readonly TextBox[] _fields;
        private readonly Label _error;
        private readonly Func<string[], CancellationToken, Task<string>> _loginAction;
        private readonly Func<MelveRix[], CancellationToken, Task<MelveRix>> _secureLoginAction;
        private CancellationTokenSource _cts;

        protected DialogLoginForm(string title, string[] labels, bool[] masked, string[] values)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            // Rows are 30 pixels apart. For example, three fields give a client area 150 high,
            // leaving room for the error text and buttons below.
            ClientSize = new Size(380, 60 + labels.Length * 30);
            _fields = new TextBox[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + i * 30), Size = new Size(110, 20) });
                // masked must have at least as many entries as labels. values may be null, and so
                // may any of its entries; when given, it needs as many entries as labels.
                _fields[i] = new TextBox { Location = new Point(125, 10 + i * 30), Size = new Size(245, 20), UseSystemPasswordChar = masked[i], Text = values == null ? string.Empty : values[i] ?? string.Empty };
                Controls.Add(_fields[i]);
            }
            _error = new Label { ForeColor = Color.Red, Location = new Point(10, 13 + labels.Length * 30), Size = new Size(200, 40) };
            // The OK button has no DialogResult, so the dialog stays open until the login action
            // succeeds.
            var ok = new Button { Text = Resources.OK_BUTTON, Location = new Point(215, 25 + labels.Length * 30), Size = new Size(75, 25) };
            var cancel = new Button { Text = Resources.CANCEL_BUTTON, DialogResult = DialogResult.Cancel, Location = new Point(295, 25 + labels.Length * 30), Size = new Size(75, 25) };
            ok.Click += (s, e) => RunLogin();
            Controls.Add(_error);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            // Closing the dialog cancels a login that is still running.
            FormClosed += (s, e) => _cts?.Cancel();
        }

        public DialogLoginForm(Func<string[], CancellationToken, Task<string>> loginAction, string title, string[] labels, bool[] masked, string[] values)
            : this(title, labels, masked, values)
        {
            _loginAction = loginAction;
        }

        public DialogLoginForm(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction, string title, string[] labels, bool[] masked, string[] values)
            : this(title, labels, masked, values)
        {
            _secureLoginAction = loginAction;
        }

        public string Result { get; private set; }

        public MelveRix SecureResult { get; private set; }

        private async void RunLogin()
        {
            _cts = new CancellationTokenSource();
            _error.Text = string.Empty;
            // Disabling the form blocks a second OK, and edits to the fields, while the action
            // runs.
            Enabled = false;
            try
            {
                // Each public constructor sets only one of the two actions.
                if (_secureLoginAction != null)
                    SecureResult = await _secureLoginAction(Array.ConvertAll(_fields, field => MelveRix.ToMelveRix(field.Text)), _cts.Token);
                else
                    Result = await _loginAction(Array.ConvertAll(_fields, field => field.Text), _cts.Token);
                // This is reached only when the action did not throw. Setting DialogResult closes
                // the modal dialog.
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception)
            {
                // An UnauthorizedAccessException from the action is treated as wrong credentials.
                // Other errors show their own message, and the dialog stays open for another try.
                _error.Text = exception is UnauthorizedAccessException ? "The user name or password is incorrect." : exception.Message;
            }
            finally
            {
                Enabled = true;
            }
        }
    }
}
