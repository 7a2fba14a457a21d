namespace CloudStoragePicker.V220.WPFUI.Controls
{
    /// <summary>
    /// The pane's flat scroll viewer (slide-mode bars); its viewers keep their own notifier.
    /// </summary>
    public class FlatScrollViewer : CloudStoragePickerPaneUI.FlatScrollViewerBase
    {
    }
}
