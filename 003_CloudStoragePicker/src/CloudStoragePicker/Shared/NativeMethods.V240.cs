/*
 * Forwards shell ID-list calls to ShellAPI.NativeMethods and window calls the other way, so each
 * namespace's callers find them in their own class, and imports the shell data-object calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

// The shell and window calls V240's pane makes under the names its files use (Windows only).
namespace CloudStoragePicker
{
    public static partial class NativeMethods
    {
        /// <summary>
        /// The ID list returned belongs to the caller and is freed with ILFree.
        /// </summary>
        public static int SHGetIDListFromObject(object punk, out IntPtr ppidl)
        {
            return ShellAPI.NativeMethods.SHGetIDListFromObject(punk, out ppidl);
        }

        /// <summary>
        /// ppidlLast points into pidl, so it is not freed on its own and is valid only while pidl
        /// is.
        /// </summary>
        public static int SHBindToParent(IntPtr pidl, ref Guid riid, out object ppv, out IntPtr ppidlLast)
        {
            return ShellAPI.NativeMethods.SHBindToParent(pidl, ref riid, out ppv, out ppidlLast);
        }

        public static void ILFree(IntPtr pidl)
        {
            ShellAPI.NativeMethods.ILFree(pidl);
        }

        /// <summary>
        /// apidl points to cidl child ID lists relative to pidlFolder; the GUID is passed by
        /// pointer.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHCreateDataObject(IntPtr pidlFolder, int cidl, IntPtr apidl, IntPtr pdtInner,
            [MarshalAs(UnmanagedType.LPStruct)] Guid riid, [MarshalAs(UnmanagedType.Interface)] out IDataObject ppv);

        [DllImport("shell32.dll")]
        public static extern int SHMultiFileProperties([MarshalAs(UnmanagedType.Interface)] IDataObject pdtobj, int dwFlags);
    }
}

namespace ShellAPI
{
    public static partial class NativeMethods
    {
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return CloudStoragePicker.NativeMethods.SetForegroundWindow(hWnd);
        }

        public static IntPtr GetAncestor(IntPtr hwnd, uint flags)
        {
            return CloudStoragePicker.NativeMethods.GetAncestor(hwnd, flags);
        }
    }
}
