namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// The host's provider ids the root page falls back on for a recent archive whose record names
    /// none: the local archives' picker and the network shares' (the core's PickerId.PI_Local and
    /// PI_ShareFolder).
    /// </summary>
    public enum PickerSPID
    {
        SelfZip = 30,
        Network = 32,
    }
}
