using System;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// What the file pane's pages share: V230's context (the list settings are V230's kinds in
    /// both versions) over this version's callback.
    /// </summary>
    public class WpfFileRootContext : V230.WPFUI.WpfFileRootContext<IWpfCallback>
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner, callback)
        {
        }
    }
}
