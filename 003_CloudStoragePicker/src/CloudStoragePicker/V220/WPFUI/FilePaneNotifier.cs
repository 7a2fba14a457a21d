/*
 * Relays file-pane delete and rename notifications from callers of Deleted or Renamed to every
 * handler subscribed on the one shared instance. Subscribers attach through the public events,
 * whose accessors combine or remove delegates on the private ones, and publishing invokes the
 * combined delegate.
 */
namespace CloudStoragePicker.V220.WPFUI {
    internal class FilePaneNotifier {

        /// <summary>
        /// Created lazily by Instance; the private constructor keeps it the only instance.
        /// </summary>
        private static FilePaneNotifier _instance;

        // declare a delegate which will match the handler
        public delegate void DeletedEventHandler(WpfDeletedEventArgs wpfDeletedEventArgs);

        public delegate void RenamedEventHander(WpfRenamedEventArgs wpfRenamedEventArgs);

        // declare the event, which is associated with eventHandler method
        private event DeletedEventHandler _onDeletedHandler;

        private event RenamedEventHander _onRenamedHandler;

        // define a constructor for the publisher
        private FilePaneNotifier() {
            this._onDeletedHandler = null;
            this._onRenamedHandler = null;
        }

        public static FilePaneNotifier Instance {
            get {
                if (_instance == null) {
                    _instance = new FilePaneNotifier();
                }
                return _instance;
            }
        }

        // define an event publishing mechanism
        public event DeletedEventHandler OnDeletedHandler {
            add {
                // Delegate + appends value to the invocation list, so adding the same handler
                // twice makes it run twice per notification.
                this._onDeletedHandler = this._onDeletedHandler + value;
            }
            remove {
                this._onDeletedHandler = this._onDeletedHandler - value;
            }
        }

        public event RenamedEventHander OnRenamedHandler {
            add {
                this._onRenamedHandler = this._onRenamedHandler + value;
            }
            remove {
                this._onRenamedHandler = this._onRenamedHandler - value;
            }
        }

        public void Deleted(WpfDeletedEventArgs wpfDeletedEventArgs) {
            // With no subscribers the field is null and the call does nothing.
            _onDeletedHandler?.Invoke(wpfDeletedEventArgs);
        }

        public void Renamed(WpfRenamedEventArgs wpfRenamedEventArgs) {
            _onRenamedHandler?.Invoke(wpfRenamedEventArgs);
        }
    }
}
