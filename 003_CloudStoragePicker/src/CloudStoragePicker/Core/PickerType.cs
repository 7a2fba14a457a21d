namespace CloudStoragePicker
{
    /// <summary>
    /// The kind of storage a picker shows. The names the pickers use for one kind share a value.
    /// </summary>
    public enum PickerType
    {
        Internal = 0,
        Cloud = 1,
        CLOUD = Cloud,
        NetShare = 2,
        DAEMON = 3,
        PortableDevice = 4,
    }
}
