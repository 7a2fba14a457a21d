using System;
using System.Collections.ObjectModel;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// Whether an upload makes a new file or replaces the content of an existing one.
    /// </summary>
    public enum UploadItemStatus
    {
        New,
        Update,
    }

    [Flags]
    public enum PickerDownloadAndUploadFlags
    {
        FLAG_NONE = 0,
        FLAG_SHOW_PROGRESS = 1,
        /// <summary>
        /// Local files on a network share (\\server\share) are not sent.
        /// </summary>
        FLAG_NO_UNC_FILES = 2,
    }

    /// <summary>
    /// A local file to send into a folder of the list's account, under a name; Entry is the
    /// service's file once sent.
    /// </summary>
    public class UploadItem
    {
        public UploadItem(string localPath, string name, string parentFolderId, string relativePath, string parentFolderName = null)
        {
            LocalPath = localPath;
            Name = name;
            ParentFolderId = parentFolderId;
            ParentFolderName = parentFolderName;
            RelativePath = relativePath;
            Status = UploadItemStatus.New;
        }

        public string LocalPath { get; private set; }

        public string Name { get; private set; }

        public string ParentFolderId { get; private set; }

        /// <summary>
        /// The parent folder's name, for services that find a folder by its id and name (NAS).
        /// </summary>
        public string ParentFolderName { get; private set; }

        /// <summary>
        /// The folders under the parent folder the file goes in (empty: the parent itself).
        /// </summary>
        public string RelativePath { get; private set; }

        public UploadItemStatus Status { get; protected set; }

        public ICloudFile Entry { get; set; }
    }

    /// <summary>
    /// A local file whose content replaces an existing service file's.
    /// </summary>
    public class UpdateItem : UploadItem
    {
        public UpdateItem(string localPath, ICloudEntry entry, UploadItemStatus status)
            : base(localPath, entry.Name, null, string.Empty)
        {
            Entry = (ICloudFile)entry;
            Status = status;
        }
    }

    /// <summary>
    /// Local files to send into one account (PickerManager.Upload).
    /// </summary>
    public class UploadList : Collection<UploadItem>
    {
        public UploadList(Picker picker)
        {
            Picker = picker;
        }

        public Picker Picker { get; private set; }

        public void Add(string localPath, string name, string parentFolderId, string relativePath, string parentFolderName = null)
        {
            Add(new UploadItem(localPath, name, parentFolderId, relativePath, parentFolderName));
        }
    }
}
