using System;
using System.IO;

namespace CloudStoragePicker.V230.WPFUI
{
    #region class SystemWatcherManager

    
    public class SystemWatcherManager
    {
        /// <summary>
        /// Core object
        /// </summary>
        /// <remarks>Encapsulate the Changed event of core object</remarks>
        FileSystemWatcher _fileSystemWatcher;

        /// <summary>
        /// Indicate whether the watch need pause
        /// </summary>
        volatile bool _pause;

        /// <summary>
        /// Indicate whether the file is changed while watcher was paused
        /// </summary>
        /// <remarks>
        /// Sometimes additional files will be changed in a changing file event,
        /// for ex. the change of .pdf file will cause litter file
        /// </remarks>
        volatile bool _delayWork;


        public event FileSystemEventHandler Changed;


        public SystemWatcherManager()
        {
            _fileSystemWatcher = new FileSystemWatcher();

            _fileSystemWatcher.Created += this.FileSystemWatcher_EvnetHandle;
            _fileSystemWatcher.Deleted += this.FileSystemWatcher_EvnetHandle;
            _fileSystemWatcher.Changed += this.FileSystemWatcher_EvnetHandle;
            _fileSystemWatcher.Renamed += this.FileSystemWatcher_EvnetHandle;

            _fileSystemWatcher.EnableRaisingEvents = false;
            // Size and creation-time changes are added to the default filter, so a file that grows
            // also raises Changed.
            _fileSystemWatcher.NotifyFilter |= NotifyFilters.Size | NotifyFilters.CreationTime;
        }


        private void FileSystemWatcher_EvnetHandle(object sender, FileSystemEventArgs e)
        {
            if (_pause)
            {
                _delayWork = true;
                return;
            }

            // The first event pauses the watcher, so a burst of changes raises Changed only once.
            // Later events only set _delayWork until Continue or ContinueWithoutChanged is called.
            _pause = true;

            // Changed is invoked without a null check. A subscriber must be attached before
            // Enable(true, ...) is called, or the first file event throws.
            Changed(sender,e);
        }

        /// <summary>
        /// Enable or disable watcher
        /// </summary>
        /// <param name="enable">
        /// Indicate enable of disable watcher
        /// True for enable, false for disable
        /// </param>
        public void Enable(bool enable, String path = null)
        {
            // Events are switched off first, so disabling, or enabling with a null or empty path,
            // always leaves the watcher off.
            _fileSystemWatcher.EnableRaisingEvents = false;

            if (enable && !String.IsNullOrEmpty(path))
            {
                try
                {
                    // Setting the path throws for an invalid or missing directory. In that case
                    // the watcher stays disabled and the pause flags are left as they were.
                    _fileSystemWatcher.Path = path;
                    //Reset status of watcher
                    _pause = false;
                    _delayWork = false;
                    
                    _fileSystemWatcher.EnableRaisingEvents = true;
                }
                catch
                {
                    //Prevent throwing exception to UI thread
                }
            }
        }

        /// <summary>
        /// Pause the watcher
        /// </summary>
        public void Pause()
        {
            _pause = true;
        }

        /// <summary>
        /// Continue the watcher if it need being continued
        /// </summary>
        public void Continue()
        {
            // A change recorded while paused is replayed once as Changed(null, null), so
            // subscribers must accept null sender and args.
            if (_delayWork)
            {
                //Changed event will be raised if and only if a file changed while Watcher was paused
                _delayWork = false;
                // The watcher stays paused here. The replayed Changed call is expected to lead to
                // another Continue, which then clears the pause.
                this.Changed(null, null);
            }
            else
            {
                _pause = false;
            }
        }

        /// <summary>
        /// Continue the watcher if it need being continued
        /// </summary>
        /// <remarks>
        /// Don't raise already delayed event.
        /// </remarks>
        public void ContinueWithoutChanged()
        {
            // This drops a pending change without raising it. The pause is lifted only when no
            // change was pending; otherwise the next call has to do it.
            if (_delayWork)
            {
                this._delayWork = false;
            }
            else
            {
                _pause = false;
            }

        }
    }
    #endregion
}
