using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// The pane pages' copy and move jobs that the user waits for (the window's messages still
    /// run). A version adds its own jobs on its page types in a partial file of its own.
    /// </summary>
    public partial class WPFPickerManager
    {
        public static readonly WPFPickerManager Instance = new WPFPickerManager();

        /// <summary>
        /// Copies or moves the list into the folder; false when cancelled or failed. The page hands
        /// in its root context and the folder it goes to afterwards; the job itself needs neither.
        /// </summary>
        public bool MoveCopyFile(IntPtr owner, DownloadList downloadList, IPickerEntry destFolder, bool move, MoveCopyOptions options,
            out string[] successfulIds, object rootContext, IPickerEntry targetFolder, bool showProgress = true)
        {
            return PickerManager.Instance.MoveCopyFile(owner, downloadList, destFolder, move, options, out successfulIds, showProgress);
        }
    }
}
