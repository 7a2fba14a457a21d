using System;
using System.Threading.Tasks;
using System.Windows.Navigation;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// What the action-pane pages of V215-V260 and WPFUI ask of their host's callback alike (the
    /// versions' IWpfCallback extend it): the host locked while a page's job runs, whether a
    /// notification service may be used, and the ribbon's share states.
    /// </summary>
    public interface IActionPaneCallback
    {
        void OnPaneUpdateRibbonSMStates();

        void OnPaneUpdateRibbonIMStates();

        /// <summary>
        /// Whether the service id may send notifications.
        /// </summary>
        bool OnPaneCheckNotificationRestrictions(int serviceID);

        void OnActionLockQuavoTor(bool isLock);
    }

    /// <summary>
    /// Base of the V215-V260 and WPFUI action-pane pages' view models: the host window, the job
    /// executor, and the page's navigation service (handed in when the page has loaded). It is
    /// WPFUI's ViewModelBase (so V250's and V220's), which those versions' command models take
    /// (V225's, V230's and V260's take any ViewModelBase).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ActionPaneViewModelCore : WPFUI.ViewModel.ViewModelBase
    {
        protected readonly IntPtr _owner;
        protected readonly Action<bool> _adjustPaneCursor;
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor;
        private readonly IActionPaneCallback _host;
        private readonly bool _isAnimated;
        // Kept untyped so the view model loads where the WPF framework assembly is absent (tests).
        private object _navigationService;

        /// <param name="reportFailures">Whether a job of the page (_executor) runs with the pane's cursor busy and
        /// ends a failure in its message (V215's and V220's pages); otherwise the job runs as the strategy says.</param>
        protected ActionPaneViewModelCore(IntPtr owner, IActionPaneCallback host, Action<bool> adjustPaneCursor, bool isAnimation, bool reportFailures = false)
        {
            _owner = owner;
            _host = host;
            _adjustPaneCursor = adjustPaneCursor;
            _isAnimated = isAnimation;
            _executor = reportFailures ? ExecuteReported : (Func<Func<Task>, RetryStrategy, Task>)RetryExecutor.Invoke;
        }

        private Task ExecuteReported(Func<Task> job, RetryStrategy strategy)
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

        public NavigationService NavigationService
        {
            get { return (NavigationService)_navigationService; }
            set { _navigationService = value; }
        }

        /// <summary>
        /// Whether the page has loaded and handed its navigation service in.
        /// </summary>
        protected bool HasNavigationService
        {
            get { return _navigationService != null; }
        }

        /// <summary>
        /// Goes back to the page the pane came from; the handler the slide-out animation ends with.
        /// </summary>
        protected void GoBack(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        public bool IsAnimated
        {
            get { return _isAnimated; }
        }

        public IntPtr Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Whether the page keeps the host locked while it is shown.
        /// </summary>
        public virtual bool IsPageOnLockState()
        {
            return false;
        }

        /// <summary>
        /// Leaves the page for the page it came from.
        /// </summary>
        public virtual void ClickBackButtonAction()
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// Locks the host while a job of the page runs (busy cursor on the page), and unlocks it.
        /// </summary>
        protected void LockQuavoTor(bool isLock)
        {
            if (_adjustPaneCursor != null)
                _adjustPaneCursor(!isLock);
            if (_host != null)
                _host.OnActionLockQuavoTor(isLock);
        }

        /// <summary>
        /// The pages' slide without an animation: the next step runs at once.
        /// </summary>
        public static void NoAnimation(bool animate, EventHandler next, bool slideIn)
        {
            if (next != null)
                next(null, EventArgs.Empty);
        }

        protected void DisplayErrorMessage(string message)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
                Dispatcher.Invoke(new Action(() => FlatMessageWindows.DisplayErrorMessage(_owner, message)));
            else
                FlatMessageWindows.DisplayErrorMessage(_owner, message);
        }
    }

    /// <summary>
    /// An action-pane page's view model over its version's callback and notification manager.
    /// </summary>
    public abstract class ActionPaneViewModelCore<TCallback, TNtfMgr> : ActionPaneViewModelCore
        where TCallback : class, IActionPaneCallback
        where TNtfMgr : class
    {
        protected readonly TCallback _callback;
        protected readonly TNtfMgr _ntfMgr;

        protected ActionPaneViewModelCore(IntPtr owner, TCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, TNtfMgr ntfMgr, bool reportFailures = false)
            : base(owner, callback, adjustPaneCursor, isAnimation, reportFailures)
        {
            _callback = callback;
            _ntfMgr = ntfMgr;
        }
    }

    /// <summary>
    /// The share pages' view models (V250's, which V260 takes): they need of the callback only
    /// what both versions' callbacks give, and of the notification manager V250's members, which
    /// V260's manager extends.
    /// </summary>
    public abstract class ActionPaneShareViewModelBase : ActionPaneViewModelCore<IActionPaneCallback, V250.WPFUI.IWpfNotificationManager>
    {
        protected ActionPaneShareViewModelBase(IntPtr owner, IActionPaneCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, V250.WPFUI.IWpfNotificationManager ntfMgr)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
        }
    }
}
