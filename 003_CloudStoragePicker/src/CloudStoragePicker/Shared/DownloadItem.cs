using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// One entry of a DownloadList: the entry, the picker (account) it belongs to, the local
    /// folder it is fetched to (empty when none is needed), the readable path the user sees, and
    /// whether a folder stands for its content rather than itself.
    /// Partial, so each part can declare the members it adds.
    /// </summary>
    public partial class DownloadItem
    {
        public Picker Picker;
        public ICloudEntry entry;
        public string path;
        public string readablePath;
        public bool folderContent;

        public DownloadItem(Picker picker, ICloudEntry entry, string path)
            : this(picker, entry, path, false)
        {
        }

        public DownloadItem(Picker picker, ICloudEntry entry, string path, bool folderContent)
            : this(picker, entry, path, null, folderContent)
        {
        }

        public DownloadItem(Picker picker, ICloudEntry entry, string path, string readablePath, bool folderContent = false)
        {
            Picker = picker;
            this.entry = entry;
            this.path = path;
            this.readablePath = readablePath;
            this.folderContent = folderContent;
        }
    }
}
