namespace CloudStoragePicker
{
    /// <summary>
    /// The transforms the file pane's menu hands to the host for the selected files
    /// (IWpfCallback.OnFilePaneTransform takes the number).
    /// </summary>
    public enum ItemProcessorAction
    {
        ConvertChange,
        ShowResizePhotos,
        ShowRemovePersonalData,
        ShowConvertPhotos,
    }

    /// <summary>
    /// The bits of the DisableTransform policy (PickerRegeditOperationForWPF.GetDisableTransform):
    /// a set bit hides that transform's menu item.
    /// </summary>
    [System.Flags]
    public enum TransformControlMenuItem
    {
        ConvertToPDF = 1,
        ResizePhotos = 2,
        ConvertPhotos = 4,
        RemovePersonalData = 8,
    }
}
