/*
 * An internal enum of folder list actions, numbered 0 to 2.
 */
namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    enum FolderListActionEnum
    {
        GotoFolder = 0,
        Refresh,
        BacktoHistory
    }
}
