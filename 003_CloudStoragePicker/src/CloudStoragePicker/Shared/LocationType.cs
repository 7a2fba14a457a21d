namespace CloudStorageService
{
    /// <summary>
    /// Where the items of a drop come from, as the picker kind of their place (a drop from this
    /// computer's folders is the local picker's).
    /// </summary>
    public enum LocationType
    {
        LocalFolder = CloudStoragePicker.PickerType.Local,
    }
}
