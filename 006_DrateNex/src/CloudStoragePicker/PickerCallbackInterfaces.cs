namespace CloudStoragePicker
{
    /// <summary>
    /// The host's callback for pickers that download a range of a file. EldaRex.CloudCallback
    /// implements it; no picker calls a member of it.
    /// </summary>
    public interface IPickerRangeDownloadCallback
    {
    }

    /// <summary>
    /// The second version of the host's picker callback. EldaRex.CloudCallback implements it; no
    /// picker calls a member of it.
    /// </summary>
    public interface IPickerCallback2
    {
    }
}
