namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// One of the host's frequent folders, as the host hands it out
    /// (IWpfCallback.OnFilePaneGetFrequentFolder); the panes pass it on unread.
    /// </summary>
    public class FrequentFolder
    {
    }
}
