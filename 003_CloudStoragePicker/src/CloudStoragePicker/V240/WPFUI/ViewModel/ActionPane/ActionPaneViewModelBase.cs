using System;
using System.Threading.Tasks;
using System.Windows.Navigation;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// What the 2.40 action pane's pages share: the host's window, callback and notification
    /// manager (the share pages' providers), the job runner, and the frame's navigation, handed in
    /// by the page once it is shown. A page that slides in slides out again before it goes back.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneViewModelBase : ViewModelBase
    {
        protected readonly IntPtr _owner;
        protected readonly IWpfCallback _callback;
        protected readonly IWpfNotificationManager _ntfMgr;
        protected readonly Action<bool> _adjustPaneCursor;
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor = RetryExecutor.Invoke;

        /// <summary>
        /// The page's slide (animated?, what to do once it is out, in?); null on pages that don't slide.
        /// </summary>
        private readonly Action<bool, EventHandler, bool> _slideAnimation;

        public ActionPaneViewModelBase(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation,
            IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation = null)
        {
            _owner = owner;
            _callback = callback;
            _adjustPaneCursor = adjustPaneCursor;
            IsAnimated = isAnimation;
            _ntfMgr = ntfMgr;
            _slideAnimation = slideAnimation;
            if (_slideAnimation != null)
                _slideAnimation(isAnimation, null, true);
        }

        // Kept untyped so the view model loads where WPF is absent (tests).
        private object _navigationService;

        public NavigationService NavigationService
        {
            get { return (NavigationService)_navigationService; }
            set { _navigationService = value; }
        }

        public bool IsAnimated { get; private set; }

        public IntPtr Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Leaves the page for the one it came from.
        /// </summary>
        public virtual void ClickBackButtonAction()
        {
            if (_slideAnimation != null)
                _slideAnimation(IsAnimated, (sender, e) => GoBack(), false);
            else
                GoBack();
        }

        private void GoBack()
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// Keeps the host locked (and the page busy) while a job of the page runs.
        /// </summary>
        protected void LockQuavoTor(bool isLock)
        {
            _adjustPaneCursor?.Invoke(!isLock);
            _callback.OnActionLockQuavoTor(isLock);
        }
    }
}
