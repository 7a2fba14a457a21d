using System;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// What the file pane's pages share: the host's window and callbacks, the pane's state
    /// (expanded, orientation) and the list settings (sort, view, table columns).
    /// </summary>
    public class WpfFileRootContext : WpfFileRootContext<IWpfCallback>
    {
        public WpfFileRootContext(IntPtr owner, IWpfCallback callback)
            : base(owner, callback)
        {
        }
    }

    /// <summary>
    /// The file pane's shared context over a version's host callback (V215's and V220's, both with V215's list
    /// settings).
    /// </summary>
    public class WpfFileRootContext<TCallback>
    {
        private bool _loadingProgress;

        public WpfFileRootContext(IntPtr owner, TCallback callback)
        {
            Owner = owner;
            Callback = callback;
            IsLandscape = true;
            IsAscendingSort = true;
            SortPropertyName = SortPropertyName.Name;
            ViewPropertyName = ViewPropertyName.TallRows;
            ColumnsPropertyName = TableViewColumnsPropertyName.Column_CheckBox | TableViewColumnsPropertyName.Column_Name
                | TableViewColumnsPropertyName.Column_Type | TableViewColumnsPropertyName.Column_Modified | TableViewColumnsPropertyName.Column_Size;
        }

        public IntPtr Owner { get; private set; }

        public TCallback Callback { get; private set; }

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
        /// Whether the pane's pages slide in and out (animations on).
        /// </summary>
        public bool IsAnimation { get; set; }

        public SortPropertyName SortPropertyName { get; set; }

        public bool IsAscendingSort { get; set; }

        public ViewPropertyName ViewPropertyName { get; set; }

        public TableViewColumnsPropertyName ColumnsPropertyName { get; set; }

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
