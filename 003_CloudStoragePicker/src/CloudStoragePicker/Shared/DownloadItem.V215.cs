using CloudStorageService;

namespace CloudStoragePicker
{
    public partial class DownloadItem
    {
        /// <summary>
        /// An item known by its account's ids (a recent archive whose service entry is not
        /// loaded): the account is looked up, and the ids are kept for the host.
        /// </summary>
        public DownloadItem(int pickerCreatorId, string pickerAuthId, string authNickName, ICloudEntry entry, string path, string readablePath, bool folderContent)
            : this(PickerManager.Instance.GetPicker(pickerCreatorId, pickerAuthId), entry, path, readablePath, folderContent)
        {
            PickerCreatorId = pickerCreatorId;
            PickerAuthId = pickerAuthId;
            AuthNickName = authNickName;
        }

        public int PickerCreatorId { get; private set; }

        public string PickerAuthId { get; private set; }

        public string AuthNickName { get; private set; }

        /// <summary>
        /// The kind of storage the item comes from (its picker's).
        /// </summary>
        public PickerType PickerType
        {
            get { return Picker == null ? PickerType.Internal : Picker.Type; }
        }
    }
}
