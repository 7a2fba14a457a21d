using System;
using System.Windows.Forms;

namespace CloudStoragePicker
{
    /// <summary>
    /// A window of the host (its handle) as the owner of a Windows Forms dialog.
    /// </summary>
    public sealed class Win32Window : IWin32Window
    {
        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
