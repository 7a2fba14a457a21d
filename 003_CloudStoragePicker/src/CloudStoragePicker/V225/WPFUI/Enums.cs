/*
 * Enums for the V225 panes: the kinds of file-pane page, the kinds of folder and the folder-list
 * actions.
 */
namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// FilePaneView.CreatePage casts its int page number to this, so 2 builds the cloud page, 1 the
    /// add-cloud page and any other the root page.
    /// </summary>
    internal enum ViewPage
    {
        FilepaneRootViewPage = 0,
        FilePaneAddCloudViewPage = 1,
        FilepaneCloudViewpage = 2
    }
}

namespace CloudStoragePicker.V225.WPFUI
{
    internal enum VirtualSpecialFolder
    {  
        NormalFolder = 0,
        VirtualFrequentFolder = 1,
        VirtualSharedFolder = 2
    }
}

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    internal enum FolderListActionEnum
    { 
        GotoFolder,
        Refresh,
        BacktoHistory
    }
}
