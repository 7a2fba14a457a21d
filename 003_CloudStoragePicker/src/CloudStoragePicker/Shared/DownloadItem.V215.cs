namespace CloudStoragePicker
{
    public partial class DownloadItem
    {
        /// <summary>
        /// The kind of storage the item comes from (its picker's).
        /// </summary>
        public PickerType PickerType
        {
            get { return Picker == null ? PickerType.Internal : Picker.Type; }
        }
    }
}
