using System;
using System.IO;
using System.Windows.Forms;

namespace CloudStoragePicker
{
    public partial class PickerManager
    {
        /// <summary>
        /// The picker dialog that chooses a file to open, in its plainest form: a file of this
        /// computer (the local place) through the system's open dialog, starting in targetFolder
        /// (or at the checked item). On return targetFolder and targetAuthId hold where the user
        /// chose, for the next time; null (PEC_Cancel) when the user cancelled or there is no
        /// local place.
        /// </summary>
        public DownloadList Open(IntPtr owner, string title, string buttonText, string fileName, int flags, string filter, ref int filterIndex,
            out PickerErrorCode errorCode, ref string targetFolder, ref string targetAuthId, string clientGuid, PickerDisplayLocations displayLocations,
            DownloadList checkedItems = null)
        {
            errorCode = PickerErrorCode.PEC_Cancel;
            Picker local = GetLocalPicker(PickerType.Local);
            string path;
            using (var dialog = new OpenFileDialog { Title = title, Filter = filter, FilterIndex = filterIndex, FileName = fileName ?? string.Empty })
            {
                if (checkedItems != null && checkedItems.Count > 0 && !string.IsNullOrEmpty(checkedItems[0].path))
                    dialog.FileName = checkedItems[0].path;
                if (!string.IsNullOrEmpty(targetFolder) && Directory.Exists(targetFolder))
                    dialog.InitialDirectory = targetFolder;
                if (local == null || dialog.ShowDialog(new Win32Window(owner)) != DialogResult.OK)
                    return null;
                filterIndex = dialog.FilterIndex;
                path = dialog.FileName;
            }
            errorCode = PickerErrorCode.PEC_Success;
            targetFolder = Path.GetDirectoryName(path);
            targetAuthId = local.PickerAuthId;
            return new DownloadList(new DownloadItem(local, local.ServiceInternal.GetFileById(path, Path.GetFileName(path)), path, path, false));
        }
    }
}
