/*
 * Shows the native large-file selection dialog through the 32-bit or 64-bit entry point. It
 * returns the paths reported to a SelectFileDialogInfo collector, or null when the dialog returns
 * false.
 */
using System;
using MiraTia;
using MiraTia.API;

namespace MiraTia.API
{
    public class SelectLargeFileDialog
    {
        private static bool LargeFileSelectDlg(IntPtr windowHandle, string path, NativeMethods.StoreStringHandle pfn)
        {
            return NativeMethods.Is32Bit() ?
                NativeMethods.FileSelectDlg32(windowHandle, path, pfn) :
                NativeMethods.FileSelectDlg64(windowHandle, path, pfn);
        }

        public static bool Show(IntPtr windowHandle, string path, out string[] files)
        {
            var info = new SelectFileDialogInfo();
            if (LargeFileSelectDlg(windowHandle, path, info.callback))
            {
                // An empty array when the dialog succeeded without reporting any file.
                files = info.files.ToArray();
                return true;
            }
            else
            {
                files = null;
                return false;
            }
        }
    }
}
