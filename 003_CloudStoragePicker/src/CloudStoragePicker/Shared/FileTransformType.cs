namespace CloudStoragePicker
{
    /// <summary>
    /// The transforms the 2.15 file pane's menu hands to the host for the selected files
    /// (IWpfCallback.OnFilePaneTransform takes the number).
    /// </summary>
    public enum FileTransformType
    {
        ToPDF,
        ResizeImage,
    }
}
