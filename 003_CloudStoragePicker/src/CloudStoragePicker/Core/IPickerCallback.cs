namespace CloudStoragePicker
{
    /// <summary>
    /// The host's callback that a RALMETIA picker is created with (002 names it
    /// CloudStoragePicker.IPickerCallback). The host's native bridge (the CloudCallback classes)
    /// implements it; the RALMETIA factories only hand it to the picker, which keeps it, and no
    /// picker code calls a member of it.
    /// </summary>
    public interface IPickerCallback
    {
    }
}
