namespace CloudStoragePicker.V220.WPFUI.Controls
{
    /// <summary>
    /// The pane's flat scroll viewer, holding the slide-mode notifier its viewers subscribe to.
    /// </summary>
    public class FlatScrollViewer : CloudStoragePickerPaneUI.FlatScrollViewerBase
    {
        protected ISlideScrollBarNotifier _notifier;
    }
}
