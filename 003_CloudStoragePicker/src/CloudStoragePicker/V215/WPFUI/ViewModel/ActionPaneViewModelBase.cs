using System;
using System.Threading.Tasks;
using System.Windows.Navigation;
using CloudStorageService;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the action pane's page view models: the host's window and callbacks, the page's
    /// navigation, and the runner of the page's jobs (busy cursor, retries, error message).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneViewModelBase : ViewModelBase
    {
        protected readonly IntPtr _owner;
        protected readonly IWpfCallback _callback;
        protected readonly IWpfNotificationManager _ntfMgr;
        private readonly Action<bool> _adjustPaneCursor;
        private readonly bool _isAnimation;

        /// <summary>
        /// Runs a job of the page as the strategy says, with the pane's cursor busy meanwhile; a
        /// failed job ends in the exception message. Called as _executor(job, strategy) or
        /// _executor.Invoke(job, strategy).
        /// </summary>
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor;

        public ActionPaneViewModelBase(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            _owner = owner;
            _callback = callback;
            _adjustPaneCursor = adjustPaneCursor;
            _isAnimation = isAnimation;
            _ntfMgr = ntfMgr;
            _executor = Execute;
        }

        public IntPtr Owner
        {
            get { return _owner; }
        }

        public bool IsAnimated
        {
            get { return _isAnimation; }
        }

        // Kept as object, so the class loads where no WPF is (only the accessors name the type).
        private object _navigationService;

        /// <summary>
        /// The page's navigation; the page hands it over once it is hosted.
        /// </summary>
        public NavigationService NavigationService
        {
            get { return (NavigationService)_navigationService; }
            set { _navigationService = value; }
        }

        /// <summary>
        /// Whether the page keeps the host locked (a share in progress); no lock by default.
        /// </summary>
        public virtual bool IsPageOnLockState()
        {
            return false;
        }

        /// <summary>
        /// Back to the page before this one.
        /// </summary>
        public virtual void ClickBackButtonAction()
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        protected void DisplayErrorMessage(string message)
        {
            FlatMessageWindows.DisplayErrorMessage(_owner, message);
        }

        /// <summary>
        /// Locks (or frees) the host's window while the page works.
        /// </summary>
        protected void LockQuavoTor(bool isLock)
        {
            _callback.OnActionLockQuavoTor(isLock);
        }

        private Task Execute(Func<Task> job, RetryStrategy strategy)
        {
            AdjustPaneCursor(false);
            return RetryExecutor.Invoke(job, strategy).ContinueWith(task =>
            {
                AdjustPaneCursor(true);
                if (task.IsFaulted && !(task.Exception.GetBaseException() is CloudOperationIgnoredByUserException))
                    FlatMessageWindows.DipsplayExceptionMessage(_owner, task.Exception.GetBaseException(), false);
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }

        private void AdjustPaneCursor(bool enable)
        {
            if (_adjustPaneCursor != null)
                _adjustPaneCursor(enable);
        }
    }
}
