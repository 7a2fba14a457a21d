/*
 * Keeps one shared notifier that passes delete, rename and load-complete signals on to
 * subscribers. Callers invoke Deleted, Renamed or LoadDataTakenComplete, and each raises its
 * matching private event to whatever handlers were attached through the public add/remove
 * accessors.
 */
namespace CloudStoragePicker.V240.WPFUI
{
    // Pattern below is a singleton pattern.

    // 
    // This class is used to notify the file pane that:
    // an item has been deleted or renamed, or that data loading is complete.

    class FilePaneNotifier
    {
        private event DeletedEventHandler _onDeletedHandler = null;
        public delegate void DeletedEventHandler(WpfDeletedEventArgs wpfDeletedEventArgs);

        private event RenamedEventHander _onRenamedHandler = null;
        public delegate void RenamedEventHander(WpfRenamedEventArgs wpfRenamedEventArgs);

        private event LoadDataTakenEventHandler _onLoadDataTakenEventHandler = null;
        public delegate void LoadDataTakenEventHandler();

        private static FilePaneNotifier _instance;
        /// <summary>
        /// The private constructor leaves Instance as the only way for outside code to obtain a
        /// notifier.
        /// </summary>
        private FilePaneNotifier() { }
        public static FilePaneNotifier Instance
        {
            get
            {
                // The object is created on the first read, and every later read returns that same
                // object.
                if (_instance == null)
                {
                    _instance = new FilePaneNotifier();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The accessors forward to the private field, so outside code can subscribe or unsubscribe
        /// but cannot raise or reset the event.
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

        /// <summary>
        /// Notifies the file pane that data loading is complete.
        /// </summary>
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

        public void Deleted(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            // With no subscribers the field is null, so the call does nothing.
            _onDeletedHandler?.Invoke(wpfDeletedEventArgs);
        }

        public void Renamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            _onRenamedHandler?.Invoke(wpfRenamedEventArgs);
        }

        public void LoadDataTakenComplete()
        {
            _onLoadDataTakenEventHandler?.Invoke();
        }

    }
}
