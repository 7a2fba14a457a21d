/*
 * Lists the action-pane context modes; NoZip is 0 and the default.
 */
namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    public enum ActionPaneContextMode
    {
        NoZip,
        NewZip,
        SavedZip,
        FilePaneMax,
        FilePaneNormal,
        FilePaneNormalPreview
    }
}
