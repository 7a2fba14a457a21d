namespace CloudStoragePickerPaneUI.WPFUI.View
{
    /// <summary>
    /// V240's pane page base (first commit: busy cursor, slide transition) under the name this
    /// version's pages derive from (ActionPaneViewBase).
    /// </summary>
    public class ViewBase : CloudStoragePicker.V240.WPFUI.View.ViewBase
    {
    }
}
