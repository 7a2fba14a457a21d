using CloudStorageService;

namespace CloudStoragePicker
{
    public partial class DownloadItem
    {
        public DownloadItem(Picker picker, ICloudEntry entry)
            : this(picker, entry, string.Empty)
        {
        }

        /// <summary>
        /// An item of an account known by its ids (see the 2.15 pane's form), without path.
        /// </summary>
        public DownloadItem(int pickerCreatorId, string pickerAuthId, string authNickName, ICloudEntry entry)
            : this(pickerCreatorId, pickerAuthId, authNickName, entry, string.Empty, string.Empty, false)
        {
        }
    }
}
