using System.Runtime.InteropServices;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    /// <summary>
    /// What the action pane hands the host to preview (IWpfCallback.PreviewHandlerPath); the host
    /// copies it from the marshalled block. No V260 code fills it yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class PreviewData
    {
    }
}
