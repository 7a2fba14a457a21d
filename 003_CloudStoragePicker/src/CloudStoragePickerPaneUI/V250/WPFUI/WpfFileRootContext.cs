using System;
using System.Windows.Interop;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// What the file pane's pages share: the host's window and callbacks, the pane's places
    /// (icons, display locations, provider capability), its state (expanded, orientation,
    /// animation, preview), the list view and the site that takes focus past the pane's last tab stop.
    /// </summary>
    public class WpfFileRootContext
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
        {
            Owner = owner;
            Callback = callback;
            IsLandscape = true;
            ViewPropertyName = ViewPropertyName.TallRows;
        }

        public IntPtr Owner { get; private set; }

        public IWpfCallback Callback { get; private set; }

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

        public ViewPropertyName ViewPropertyName { get; set; }

        /// <summary>
        /// The host's keyboard site, told when tabbing leaves the pane.
        /// </summary>
        public IKeyboardInputSite KeyboardInputSite { get; set; }
    }
}
