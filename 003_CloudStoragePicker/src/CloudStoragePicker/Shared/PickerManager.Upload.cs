using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    public partial class PickerManager
    {
        private IPickerCallback _callback;
        private IPickerCallback _savedCallback;

        /// <summary>
        /// Sets the picker callback aside (while a pane sends files itself); RestoreCallback puts
        /// it back.
        /// </summary>
        public void ClearCallback()
        {
            _savedCallback = _callback;
            _callback = null;
        }

        public void RestoreCallback()
        {
            _callback = _savedCallback;
        }

        /// <summary>
        /// What sending the list takes: the bytes of its local files, the folder they are read
        /// from (the temporary folder) and the free bytes there.
        /// </summary>
        public void GetUploadListFileSize(UploadList list, out long needMemoryLength, out string tempDestFolder, out long diskFreeSpace)
        {
            needMemoryLength = 0;
            foreach (var item in list)
                needMemoryLength += new FileInfo(item.LocalPath).Length;
            tempDestFolder = Path.GetTempPath();
            diskFreeSpace = new DriveInfo(Path.GetPathRoot(tempDestFolder)).AvailableFreeSpace;
        }

        /// <summary>
        /// Whether the folder's disk has room for the bytes; when not, says so over the owner.
        /// </summary>
        public static bool CheckMoveCopyFileSizeFreeSpace(long needMemoryLength, string tempDestFolder, long diskFreeSpace, Picker picker, IntPtr owner)
        {
            if (needMemoryLength <= diskFreeSpace)
                return true;
            FlatMessageWindows.DisplayErrorMessage(owner, string.Format(Properties.Resources.ERROR_NOT_ENOUGH_DISK_SPACE, tempDestFolder));
            return false;
        }

        /// <summary>
        /// Sends the list's files into its account: an update replaces its file's content, a new
        /// file is made in its parent folder. Each item's Entry is then the service's file. False
        /// when a file can't be sent (a network share's file where FLAG_NO_UNC_FILES is given).
        /// </summary>
        public bool Upload(IntPtr owner, string title, string cancelText, PickerDownloadAndUploadFlags flags, UploadList list)
        {
            foreach (var item in list)
            {
                if ((flags & PickerDownloadAndUploadFlags.FLAG_NO_UNC_FILES) != 0 && item.LocalPath.StartsWith(@"\\"))
                    return false;
                var sent = Send(list.Picker, item);
                sent.WaitWithMsgPump();
                item.Entry = sent.Result;
            }
            return true;
        }

        static async Task<ICloudFile> Send(Picker picker, UploadItem item)
        {
            using (var content = File.OpenRead(item.LocalPath))
            {
                if (item.Status == UploadItemStatus.Update)
                    return await Write(item.Entry, content);
                var folder = picker.ServiceInternal.GetFolderById(item.ParentFolderId, item.ParentFolderName);
                if (!string.IsNullOrEmpty(item.RelativePath))
                {
                    foreach (var name in item.RelativePath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                        folder = await folder.CreateFolder(name, CancellationToken.None);
                }
                return await CreateFile(folder, item.Name, content);
            }
        }

        /// <summary>
        /// Replaces the file's content with the stream's, through the upload form the file offers.
        /// </summary>
        static Task<ICloudFile> Write(ICloudFile file, Stream content)
        {
            var upload = file as ICloudFileDownloadUpload;
            if (upload != null)
                return upload.Upload(content, CancellationToken.None, _ => { });
            return ((ICloudFileReadWrite)file).WriteStream(content.Length, (offset, stream) => content.CopyToAsync(stream), CancellationToken.None);
        }

        /// <summary>
        /// Makes a file of the stream's content in the folder, through the upload form the folder
        /// offers; a folder with neither (Box) makes an empty file and writes its content.
        /// </summary>
        static async Task<ICloudFile> CreateFile(ICloudFolder folder, string name, Stream content)
        {
            var createUpload = folder as ICloudFolderCreateFileUpload;
            if (createUpload != null)
                return await createUpload.CreateFileUpload(name, content, CancellationToken.None, _ => { });
            var createWrite = folder as ICloudFolderCreateFileWrite;
            if (createWrite != null)
                return await createWrite.CreateFileWriteStream(name, content.Length, (offset, stream) => content.CopyToAsync(stream), CancellationToken.None);
            return await Write(await folder.CreateFile(name, CancellationToken.None), content);
        }
    }
}
