using System;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// What the file pane's pages share: V215's context (the list settings are V215's kinds in both
    /// versions) over this version's callback.
    /// </summary>
    public class WpfFileRootContext : V215.WPFUI.WpfFileRootContext<IWpfCallback>
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner, callback)
        {
        }
    }
}
