using System.Runtime.InteropServices;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// What the action pane hands the host to preview (IWpfCallback.PreviewHandlerPath); the host
    /// marshals it to its native block. Nothing in this version fills it: the preview view is in
    /// no part.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewData
    {
    }

    /// <summary>
    /// What the action pane hands the host to save the preview's changes
    /// (IWpfCallback.OnSavePreviewChanges).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewSaveData
    {
    }
}
