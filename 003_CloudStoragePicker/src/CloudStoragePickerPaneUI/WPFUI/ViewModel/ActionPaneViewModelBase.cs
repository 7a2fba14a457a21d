using System;
using System.Windows.Navigation;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the action pane's page models: the host window, callback and share providers, and
    /// the frame's navigation (set by the page once it is shown) that Back returns through.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionPaneViewModelBase : ViewModelBase
    {
        protected readonly IntPtr _owner;
        protected readonly IWpfCallback _callback;
        protected readonly IWpfNotificationManager _ntfMgr;
        private readonly Action<bool> _adjustPaneCursor;
        // Untyped, so that the model's other members run where WPF's navigation is absent.
        private object _navigationService;

        public ActionPaneViewModelBase(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
        {
            _owner = owner;
            _callback = callback;
            _adjustPaneCursor = adjustPaneCursor;
            _ntfMgr = ntfMgr;
            IsAnimated = isAnimation;
        }

        public IntPtr Owner { get { return _owner; } }

        public bool IsAnimated { get; private set; }

        public NavigationService NavigationService
        {
            get { return (NavigationService)_navigationService; }
            set { _navigationService = value; }
        }

        public virtual void ClickBackButtonAction()
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// Keeps the host locked (and the page busy) while a share runs.
        /// </summary>
        protected void LockQuavoTor(bool isLock)
        {
            _adjustPaneCursor?.Invoke(!isLock);
            _callback.OnActionLockQuavoTor(isLock);
        }
    }
}
