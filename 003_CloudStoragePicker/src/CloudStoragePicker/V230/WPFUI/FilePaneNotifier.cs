
/*
 * A single shared hub through which UI code announces deletions, renames and completed data loads
 * to any number of listeners. Listeners attach through the public events, and publishers call
 * Deleted, Renamed or LoadDataTakenComplete to run every handler currently attached.
 */
namespace CloudStoragePicker.V230.WPFUI
{
    class FilePaneNotifier
    {
        /// <summary>
        /// Created on the first read of Instance and kept in a static field, so it lives until the
        /// process ends.
        /// </summary>
        private static FilePaneNotifier _instance;

        /// <summary>
        /// A private constructor forces all access through Instance, so publishers and subscribers
        /// share the same handler lists.
        /// </summary>
        private FilePaneNotifier()
        {
            _onDeletedHandler = null;
            _onRenamedHandler = null;
            _onLoadDataTakenEventHandler = null;
        }

        public static FilePaneNotifier Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FilePaneNotifier();
                }
                return _instance;
            }
        }

        public delegate void DeletedEventHandler(WpfDeletedEventArgs wpfDeletedEventArgs);
        private event DeletedEventHandler _onDeletedHandler;
        /// <summary>
        /// The custom accessors forward to a private event, so outside code can only subscribe or
        /// unsubscribe and cannot raise it directly.
        /// </summary>
        public event DeletedEventHandler OnDeletedHandler
        {
            add
            {
                _onDeletedHandler += value;
            }
            remove
            {
                _onDeletedHandler -= value;
            }
        }
        /// <summary>
        /// If no handler is attached the call does nothing; otherwise handlers run synchronously,
        /// in subscription order.
        /// </summary>
        public void Deleted(WpfDeletedEventArgs wpfDeletedEventArgs) => _onDeletedHandler?.Invoke(wpfDeletedEventArgs);

        public delegate void RenamedEventHander(WpfRenamedEventArgs wpfRenamedEventArgs);
        private event RenamedEventHander _onRenamedHandler;
        public event RenamedEventHander OnRenamedHandler
        {
            add
            {
                _onRenamedHandler += value;
            }
            remove
            {
                _onRenamedHandler -= value;
            }
        }
        public void Renamed(WpfRenamedEventArgs wpfRenamedEventArgs) => _onRenamedHandler?.Invoke(wpfRenamedEventArgs);

        /// <summary>
        /// Carries no arguments and only signals that loading has finished.
        /// </summary>
        public delegate void LoadDataTakenEventHandler();
        private event LoadDataTakenEventHandler _onLoadDataTakenEventHandler;
        public event LoadDataTakenEventHandler OnLoadDataTakenEventHandler
        {
            add
            {
                _onLoadDataTakenEventHandler += value;
            }
            remove
            {
                _onLoadDataTakenEventHandler -= value;
            }
        }
        public void LoadDataTakenComplete() => _onLoadDataTakenEventHandler?.Invoke();
    }
}
