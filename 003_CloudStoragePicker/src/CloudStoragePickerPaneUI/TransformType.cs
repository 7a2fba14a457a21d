namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The conversions a PaneUI file pane hands the host for the selected files
    /// (IWpfCallback.OnFilePaneTransform takes the value as a number).
    /// </summary>
    public enum TransformType
    {
        ConvertToPDF = 0,
        ConvertFromPDF,
        CombinePDF,
        SignPDF,
        ResizePhotos,
        RemovePersonalData,
        ConvertPhotos,
        Watermark,
    }
}
