/*
 * Passes delete and rename notifications from callers of Deleted and Renamed to every handler
 * subscribed on the shared Instance, so senders and listeners never reference each other. Each
 * kind of notification has its own private event, and a handler only receives notifications raised
 * after it subscribed.
 */
using CloudStoragePicker.V215.WPFUI;

namespace CloudStoragePicker.V215.WPFUI
{
    class FilePaneNotifier
    {
        static FilePaneNotifier _instance;
        /// <summary>
        /// Built on first access and reused afterwards, so all subscribers and senders meet on one
        /// object.
        /// </summary>
        public static FilePaneNotifier Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new FilePaneNotifier();
                }
                return _instance;
            }
        }

        private event DeletedEventHandler _onDeletedHandler;
        public delegate void DeletedEventHandler(WpfDeletedEventArgs wpfDeletedEventArgs);
        private event RenamedEventHander _onRenamedHandler;
        public delegate void RenamedEventHander(WpfRenamedEventArgs wpfRenamedEventArgs);

        private FilePaneNotifier()
        {
            _onDeletedHandler = null;
            _onRenamedHandler = null;
        }

        /// <summary>
        /// Accessors forward to the private event, so only this class can raise it.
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

        public void Deleted(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            // With no subscribers the event is null and nothing runs.
            _onDeletedHandler?.Invoke(wpfDeletedEventArgs);
        }

        public void Renamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            _onRenamedHandler?.Invoke(wpfRenamedEventArgs);
        }
    }
}
