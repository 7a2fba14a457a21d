using System;

namespace CloudStoragePicker
{
    public partial class PickerManager
    {
        /// <summary>
        /// As MoveCopyFile into a folder, for a destination the folder picker hands on as an
        /// entry (it is a folder).
        /// </summary>
        public bool MoveCopyFile(IntPtr owner, DownloadList downloadList, IPickerEntry destFolder, bool move, MoveCopyOptions options, out string[] names, bool showProgress = true)
        {
            return MoveCopyFile(owner, downloadList, (IPickerFolder)destFolder, move, options, out names, showProgress);
        }
    }
}
