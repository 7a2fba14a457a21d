namespace MiraTia.Utils
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Used as owner window of dialog.
    /// </summary>
    public sealed class Win32Window : IWin32Window
    {
        /// <summary>
        /// The handle.
        /// </summary>
        private IntPtr handle;

        /// <summary>
        /// Initializes a new instance of the Win32Window class.
        /// </summary>
        /// <param name="handle">The handle of the window.</param>
        public Win32Window(IntPtr handle)
        {
            // The handle is only stored, to give ShowDialog an owner from a raw window handle. It
            // is neither checked nor closed here.
            this.handle = handle;
        }

        /// <summary>
        /// Gets the window handle.
        /// </summary>
        IntPtr IWin32Window.Handle
        {
            // Explicit implementation, so Handle is reachable only through IWin32Window.
            get { return this.handle; }
        }
    }
}
