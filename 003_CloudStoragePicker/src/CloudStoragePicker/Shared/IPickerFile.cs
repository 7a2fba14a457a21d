namespace CloudStoragePicker
{
    /// <summary>
    /// A file of the picker.
    /// </summary>
    public interface IPickerFile : IPickerEntry
    {
        long FileSize { get; }
    }
}
