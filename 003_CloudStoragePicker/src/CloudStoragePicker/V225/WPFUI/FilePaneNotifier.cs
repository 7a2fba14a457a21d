/*
 * Relays file-delete and rename notifications from callers of Deleted or Renamed to every handler
 * subscribed through the public events. Publishers and subscribers must both go through Instance
 * so they share the same handler lists.
 */
namespace CloudStoragePicker.V225.WPFUI
{
    class FilePaneNotifier
    {
        static FilePaneNotifier _instance;
        private event DeletedEventHandler _onDeletedHandler;
        private event RenamedEventHander _onRenamedHandler;
        private FilePaneNotifier()
        {
            _onDeletedHandler = null;
            _onRenamedHandler = null;
        }

        public static FilePaneNotifier Instance
        {
            get
            {
                // Created on first access; later reads return that same object.
                if(_instance == null)
                {
                    _instance = new FilePaneNotifier();
                }
                return _instance;
            }
        }

        public delegate void DeletedEventHandler(WpfDeletedEventArgs wpfDeletedEventArgs);
        public event DeletedEventHandler OnDeletedHandler
        {
            add
            {
                // These accessors only forward to the private field, so outside code can subscribe
                // but only this class can raise the event.
                _onDeletedHandler += value;
            }
            remove
            {
                _onDeletedHandler -= value;
            }
        }
        public delegate void RenamedEventHander(WpfRenamedEventArgs wpfRenamedEventArgs);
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
            // With no subscribers the delegate is null and the call does nothing; otherwise
            // handlers run synchronously, in subscription order, on the caller's thread.
            _onDeletedHandler?.Invoke(wpfDeletedEventArgs);
        }

        public void Renamed(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            _onRenamedHandler?.Invoke(wpfRenamedEventArgs);
        }
    }
}
