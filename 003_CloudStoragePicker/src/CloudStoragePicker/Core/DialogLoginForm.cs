using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SecureStringOperations;

namespace CloudStoragePicker
{
    /// <summary>
    /// Base of the pickers' own dialogs.
    /// </summary>
    public class DialogForm : Form
    {
        public DialogForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }

    /// <summary>
    /// A credential dialog: LoginSecure hands the entered values to the service's login action;
    /// the dialog closes with OK and the action's result once the action succeeds, and stays open
    /// for another try when it fails.
    /// </summary>
    public class DialogLoginForm : DialogForm
    {
        readonly Func<MelveRix[], CancellationToken, Task<MelveRix>> _loginAction;
        CancellationTokenSource _cancellation;

        public DialogLoginForm(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            _loginAction = loginAction;
        }

        /// <summary>
        /// What the login action returned.
        /// </summary>
        public MelveRix SecureResult { get; private set; }

        /// <summary>
        /// The error of the last try; null after a success.
        /// </summary>
        public Exception LoginError { get; private set; }

        public Task LoginSecure(params MelveRix[] loginData)
        {
            _cancellation = new CancellationTokenSource();
            LoginError = null;
            OnBeginLogin();
            return _loginAction(loginData, _cancellation.Token).ContinueWith(task =>
            {
                if (IsDisposed)
                    return;
                // The outcome is shown on the dialog's own thread.
                BeginInvoke((Action)(() => EndLogin(task)));
            });
        }

        void EndLogin(Task<MelveRix> task)
        {
            OnEndLogin();
            if (task.Status == TaskStatus.RanToCompletion)
            {
                SecureResult = task.Result;
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (task.IsFaulted)
            {
                LoginError = task.Exception.InnerException;
                if (LoginError is UnauthorizedAccessException)
                    OnLoginUnauthorized();
                else
                    OnLoginException();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _cancellation?.Cancel();
            base.OnFormClosed(e);
        }

        protected virtual void OnBeginLogin()
        {
            UseWaitCursor = true;
        }

        protected virtual void OnEndLogin()
        {
            UseWaitCursor = false;
        }

        protected virtual void OnLoginUnauthorized()
        {
        }

        protected virtual void OnLoginException()
        {
        }
    }
}
