using CloudStorageService;

namespace CloudStoragePicker
{
    public partial class DownloadItem
    {
        /// <summary>
        /// An item known by its account's ids (a recent archive whose service entry is not
        /// loaded): the account is looked up, and the ids are kept for the host.
        /// The 2.15 pane also names the part of the file to hand over (from rangeOffset,
        /// rangeSize bytes; -1 for all of it) and the item's own data for the host.
        /// </summary>
        public DownloadItem(int pickerCreatorId, string pickerAuthId, string authNickName, ICloudEntry entry, string path, string readablePath, bool folderContent = false,
            long rangeOffset = 0, long rangeSize = -1, object userData = null)
            : this(PickerManager.Instance.GetPicker(pickerCreatorId, pickerAuthId), entry, path, readablePath, folderContent)
        {
            PickerCreatorId = pickerCreatorId;
            PickerAuthId = pickerAuthId;
            AuthNickName = authNickName;
            RangeOffset = rangeOffset;
            RangeSize = rangeSize;
            UserData = userData;
        }

        public long RangeOffset { get; private set; }

        public long RangeSize { get; private set; }

        public object UserData { get; private set; }

        public int PickerCreatorId { get; private set; }

        public string PickerAuthId { get; private set; }

        public string AuthNickName { get; private set; }

        /// <summary>
        /// The account's ids under the names the 2.50 pane reads (the picker's when the item was
        /// made from it).
        /// </summary>
        public int pickerCreatorId
        {
            get { return Picker != null ? Picker.PickerCreatorId : PickerCreatorId; }
        }

        public string pickerAuthId
        {
            get { return Picker != null ? Picker.PickerAuthId : PickerAuthId; }
        }

        public string authNickName
        {
            get { return Picker != null ? Picker.AuthNickName : AuthNickName; }
        }

        /// <summary>
        /// The kind of storage the item comes from (its picker's).
        /// </summary>
        public PickerType PickerType
        {
            get { return Picker == null ? PickerType.Internal : Picker.Type; }
        }
    }
}
