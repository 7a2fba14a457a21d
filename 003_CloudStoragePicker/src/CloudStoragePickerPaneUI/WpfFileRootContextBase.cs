using System;
using System.Windows.Interop;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// What the file pane's pages share in every PaneUI version: the host's window, the pane's
    /// places (icons, display locations, provider capability), its state (expanded, orientation,
    /// animation, preview) and the site that takes focus past the pane's last tab stop. Each
    /// version's WpfFileRootContext adds its own host callback and list view; one that forwards
    /// the quick-access calls (IQuickAccessCallback) to its host opens pinned items
    /// (WPFPinManager).
    /// </summary>
    public class WpfFileRootContextBase : IQuickAccessContext
    {
        protected WpfFileRootContextBase(IntPtr owner)
        {
            Owner = owner;
            IsLandscape = true;
        }

        public IntPtr Owner { get; private set; }

        public IconImages IconImages { get; set; }

        public PickerDisplayLocations PickerDisplayLocations { get; set; }

        public ulong PickerCapability { get; set; }

        /// <summary>
        /// Whether the file pane is maximized over the host's window.
        /// </summary>
        public bool IsExpand { get; set; }

        public bool IsLandscape { get; set; }

        public bool IsAnimation { get; set; }

        public bool IsPreviewEnabled { get; set; }

        /// <summary>
        /// The host's keyboard site, told when tabbing leaves the pane.
        /// </summary>
        public IKeyboardInputSite KeyboardInputSite { get; set; }

        IQuickAccessCallback IQuickAccessContext.Callback
        {
            get { return this as IQuickAccessCallback; }
        }
    }

    /// <summary>
    /// A version's file-pane context: the shared one (WpfFileRootContextBase) with the version's
    /// host callback and the view its cloud page's list starts in (the version's ViewPropertyName);
    /// V215-V230 panes check their saved cloud tabs after OnLoadingComplete while LoadingProgress is
    /// true; nothing here sets it, so it stays false and they check them at once.
    /// </summary>
    public class WpfFileRootContextBase<TCallback, TViewProperty> : WpfFileRootContextBase
    {
        private bool _loadingProgress;

        protected WpfFileRootContextBase(IntPtr owner, TCallback callback)
            : base(owner)
        {
            Callback = callback;
        }

        public TCallback Callback { get; private set; }

        public TViewProperty ViewPropertyName { get; set; }

        /// <summary>
        /// Whether the pane is still loading its places; OnLoadingComplete is raised when it ends.
        /// </summary>
        public bool LoadingProgress
        {
            get { return _loadingProgress; }
            set
            {
                if (_loadingProgress == value)
                    return;
                _loadingProgress = value;
                var handler = OnLoadingComplete;
                if (!value && handler != null)
                    handler();
            }
        }

        public event Action OnLoadingComplete;
    }
}
