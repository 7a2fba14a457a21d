using System;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// What the file pane's pages share: the host's window and callbacks, the pane's places
    /// (icons, display locations, provider capability), its state (expanded, orientation,
    /// animation, preview) and the list settings (sort, view, the date column shown).
    /// </summary>
    public class WpfFileRootContext
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
        {
            Owner = owner;
            Callback = callback;
            IsLandscape = true;
            IsAscendingSort = true;
            SortPropertyName = SortPropertyName.Name;
            ViewPropertyName = ViewPropertyName.TallRows;
            DefaultColumnsDatePropertyName = TableViewColumnsPropertyName.Column_Date_Modified;
        }

        public IntPtr Owner { get; private set; }

        public IWpfCallback Callback { get; private set; }

        /// <summary>
        /// The icons the pane's entries draw.
        /// </summary>
        public IconImages IconImages { get; set; }

        /// <summary>
        /// Where the pane shows its places (which local roots it folds together).
        /// </summary>
        public PickerDisplayLocations PickerDisplayLocations { get; set; }

        /// <summary>
        /// The capability bits of the providers the pane lists.
        /// </summary>
        public ulong PickerCapability { get; set; }

        /// <summary>
        /// Whether the file pane is maximized over the host's window.
        /// </summary>
        public bool IsExpand { get; set; }

        public bool IsLandscape { get; set; }

        /// <summary>
        /// Whether page changes are animated.
        /// </summary>
        public bool IsAnimation { get; set; }

        /// <summary>
        /// Whether the host shows a preview of the selected file.
        /// </summary>
        public bool IsPreviewEnabled { get; set; }

        public SortPropertyName SortPropertyName { get; set; }

        public bool IsAscendingSort { get; set; }

        public ViewPropertyName ViewPropertyName { get; set; }

        /// <summary>
        /// The date the list shows and sorts by Time on (modified, created or taken).
        /// </summary>
        public TableViewColumnsPropertyName DefaultColumnsDatePropertyName { get; set; }
    }
}
