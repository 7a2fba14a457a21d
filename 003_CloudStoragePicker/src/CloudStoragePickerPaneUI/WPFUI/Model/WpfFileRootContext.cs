using System;
using System.Windows.Interop;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    /// <summary>
    /// The WPFUI file pane's shared state, built by the host's entry (PaneHost): the host window
    /// and callback, the icon list, which places and providers the pane shows, and the pane's
    /// layout switches the host sets by message.
    /// </summary>
    public class WpfFileRootContext
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback, IconImages iconImages, PickerDisplayLocations locations, ulong capability)
        {
            Owner = owner;
            Callback = callback;
            IconImages = iconImages;
            PickerDisplayLocations = locations;
            PickerCapability = capability;
            IsLandscape = true;
        }

        public IntPtr Owner { get; private set; }
        public IWpfCallback Callback { get; private set; }
        public IconImages IconImages { get; private set; }
        public PickerDisplayLocations PickerDisplayLocations { get; private set; }
        public ulong PickerCapability { get; private set; }

        public bool IsExpand { get; set; }
        public bool IsLandscape { get; set; }
        public bool IsAnimation { get; set; }
        public bool IsPreviewEnabled { get; set; }
        public ViewPropertyName ViewPropertyName { get; set; }

        /// <summary>
        /// The host's keyboard site, which takes the focus when tabbing leaves the pane.
        /// </summary>
        public IKeyboardInputSite KeyboardInputSite { get; set; }
    }
}
