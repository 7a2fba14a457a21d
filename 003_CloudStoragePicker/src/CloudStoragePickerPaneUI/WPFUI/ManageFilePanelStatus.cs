/*
 * Three states the host receives through OnSetContextView, along with isExpand.
 */
namespace CloudStoragePickerPaneUI.WPFUI
{
    public enum ManageFilePanelStatus
    {
        Disabled,
        Normal,
        SharedWithMe
    }
}
