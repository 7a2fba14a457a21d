using System.Runtime.InteropServices;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// What the action pane hands the host to preview (IWpfCallback.PreviewHandlerPath); the host
    /// copies it from the marshalled block. No V240 code fills it: the action-pane view models
    /// that would are in no part.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewData
    {
    }

    /// <summary>
    /// What the action pane hands the host to save the preview's changes
    /// (IWpfCallback.OnSavePreviewChanges, IFilePaneCloudListViewModel.SavePreviewChanges).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewSaveData
    {
    }

    /// <summary>
    /// The entries of a group rename the pane hands the host (IWpfCallback.OnFilePaneGroupRename).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class RenameList
    {
    }
}
