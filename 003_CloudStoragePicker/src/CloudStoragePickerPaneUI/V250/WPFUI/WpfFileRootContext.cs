using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// What the file pane's pages share (see WpfFileRootContextBase), with this version's host
    /// callback and the list view the cloud page shows.
    /// </summary>
    public class WpfFileRootContext : WpfFileRootContextBase
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner)
        {
            Callback = callback;
            ViewPropertyName = ViewPropertyName.TallRows;
        }

        public IWpfCallback Callback { get; private set; }

        public ViewPropertyName ViewPropertyName { get; set; }
    }
}
