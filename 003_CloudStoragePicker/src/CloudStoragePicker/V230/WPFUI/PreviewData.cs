using System.Runtime.InteropServices;

namespace CloudStoragePicker.V230.WPFUI
{
    /// <summary>
    /// What the pane hands the host to preview (IWpfCallback.PreviewHandlerPath); the host copies
    /// it from the marshalled block. No V230 code fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewData
    {
    }

    /// <summary>
    /// The host's answer to a preview save (FilePaneCloudViewModel.SavePreviewChanges) and what the
    /// pane hands it back (IWpfCallback.OnSavePreviewChanges): the previewed file's entry id, the
    /// name to save under and the local path of the edited copy.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewSaveData
    {
        public string fileId;
        public string saveName;
        public string path;
    }

    /// <summary>
    /// The entries of a group rename the pane hands the host (IWpfCallback.OnFilePaneGroupRename).
    /// No V230 code fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class RenameList
    {
    }
}
