using System;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// The root page's jobs on an account that the user waits for.
    /// </summary>
    internal class WPFPickerManager
    {
        public static readonly WPFPickerManager Instance = new WPFPickerManager();

        /// <summary>
        /// Empties the account's trash while the user waits (the window's messages still run);
        /// true when it failed (the error is shown), false when done.
        /// </summary>
        public bool EmptyTrashWithProgress(IntPtr owner, WpfRootPickerEntry rootPickerEntry)
        {
            try
            {
                var folder = (IPickerFolder)rootPickerEntry.PickerEntry;
                folder.EmptyTrash().WaitWithMsgPump();
                rootPickerEntry.RefreshQuota();
                return false;
            }
            catch (Exception ex)
            {
                FlatMessageWindows.DipsplayExceptionMessage(owner, ex is AggregateException ? ex.InnerException : ex, false);
                return true;
            }
        }
    }
}
