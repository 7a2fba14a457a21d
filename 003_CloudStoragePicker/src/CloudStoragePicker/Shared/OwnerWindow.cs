using System;
using System.Windows.Forms;

namespace CloudStoragePicker
{
    /// <summary>
    /// The host's window (or a pane's owner) as the owner of a Windows Forms dialog.
    /// </summary>
    public sealed class OwnerWindow : IWin32Window
    {
        public OwnerWindow(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
