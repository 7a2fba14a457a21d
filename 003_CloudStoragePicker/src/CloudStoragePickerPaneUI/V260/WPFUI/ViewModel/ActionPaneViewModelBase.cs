using System;
using System.Threading.Tasks;
using System.Windows.Navigation;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the action-pane pages' view models: the host window and callback, the notification
    /// manager of the share pages, the job executor, and the page's navigation service (handed in
    /// when the page has loaded).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneViewModelBase : ViewModelBase
    {
        protected readonly IntPtr _owner;
        protected readonly IWpfCallback _callback;
        protected readonly Action<bool> _adjustPaneCursor;
        protected readonly IWpfNotificationManager _ntfMgr;
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor = RetryExecutor.Invoke;
        private readonly bool _isAnimated;
        // Kept untyped so the view model loads where the WPF framework assembly is absent (tests).
        private object _navigationService;

        public ActionPaneViewModelBase(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            _owner = owner;
            _callback = callback;
            _adjustPaneCursor = adjustPaneCursor;
            _isAnimated = isAnimation;
            _ntfMgr = ntfMgr;
        }

        public NavigationService NavigationService
        {
            get { return (NavigationService)_navigationService; }
            set { _navigationService = value; }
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
            if (_callback != null)
                _callback.OnActionLockQuavoTor(isLock);
        }

        protected void DisplayErrorMessage(string message)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
                Dispatcher.Invoke(new Action(() => FlatMessageWindows.DisplayErrorMessage(_owner, message)));
            else
                FlatMessageWindows.DisplayErrorMessage(_owner, message);
        }
    }
}
