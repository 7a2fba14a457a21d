/*
 * Provides login dialogs whose login work runs as an injected asynchronous delegate. DialogForm
 * sets the shared font and title bar icon. LoginForm holds the resulting MelveRix and any failure
 * exception. DialogLoginForm calls OnBeginLogin, runs the delegate, and then on the UI context
 * calls OnEndLogin before handling the task status. On success it stores the result and closes
 * with OK; on failure it sends the error to the unauthorized hook or the general error hook, which
 * subclasses override.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using SecureStringOperations;
using IMService;

namespace IMClient.Login
{
    public class DialogForm : System.Windows.Forms.Form
    {
        public DialogForm() { InitializeComponent(); }
        private void InitializeComponent()
        {
            Font = SystemFonts.MessageBoxFont;
            Icon = Properties.Resources.titlebar;
        }
    }

    public class DialogLoginForm : LoginForm
    {
        /// <summary>
        /// Receives the login data and a cancellation token; the MelveRix from a successful task
        /// becomes AuthData.
        /// </summary>
        private readonly Func<string[], System.Threading.CancellationToken, Task<MelveRix>> _loginAction;

        public DialogLoginForm(Func<string[], System.Threading.CancellationToken, Task<MelveRix>> loginAction)
        {
            _loginAction = loginAction;
            InitializeComponent();
        }

        private DialogLoginForm() { InitializeComponent(); }

        private void InitializeComponent()
        {
        }

        protected void Login(params string[] loginData)
        {
            OnBeginLogin();
            // The continuation is scheduled on the caller's synchronization context so that
            // DialogResult is set on the UI thread, which means Login must be called from that
            // thread. A cancelled task only triggers OnEndLogin.
            _loginAction(loginData, System.Threading.CancellationToken.None).ContinueWith(task =>
            {
                OnEndLogin();
                switch (task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        _authData = task.Result;
                        DialogResult = DialogResult.OK;
                        break;
                    case TaskStatus.Faulted:
                        HandleLoginException(task.Exception);
                        break;
                }

            }, TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
        }

        /// <summary>
        /// Unwraps only while there is exactly one inner exception. For example,
        /// Aggregate(Aggregate(UnauthorizedAccessException)) unwraps to the inner exception and
        /// calls OnLoginUnauthorized. With two inner exceptions, the aggregate itself is stored and
        /// passed to OnLoginException.
        /// </summary>
        private void HandleLoginException(AggregateException aggEx)
        {
            System.Exception ex = aggEx;
            do
            {
                var innerExceptions = aggEx.InnerExceptions;
                if (innerExceptions.Count != 1) { break; }

                ex = innerExceptions[0];
                aggEx = ex as AggregateException;
            } while (aggEx != null);

            if (ex is UnauthorizedAccessException)
            {
                OnLoginUnauthorized();
            }
            else
            {
                _exception = ex;
                OnLoginException(ex);
            }
        }


        protected virtual void OnBeginLogin() { }

        protected virtual void OnEndLogin() { }

        protected virtual void OnLoginUnauthorized() { }

        protected virtual void OnLoginException(System.Exception e) { }
    }

    public class LoginForm : DialogForm
    {
        protected MelveRix _authData;

        protected System.Exception _exception;

        public LoginForm() : base()
        {
        }

        private void InitializeComponent()
        {
        }

        public MelveRix AuthData
        {
            get { return _authData; }
        }

        public System.Exception Exception
        {
            get { return _exception; }
        }
    }
}
