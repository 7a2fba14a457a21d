using System;
using System.Runtime.InteropServices;
using System.Text;

// The shell calls the panes make on item ID lists (shell32; Windows only).
namespace ShellAPI
{
    public static partial class NativeMethods
    {
        [DllImport("shell32.dll")]
        public static extern int SHGetIDListFromObject([MarshalAs(UnmanagedType.IUnknown)] object punk, out IntPtr ppidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern uint SHGetPathFromIDListW(IntPtr pidl, [Out] StringBuilder pszPath);

        [DllImport("shell32.dll")]
        public static extern int SHBindToParent(IntPtr pidl, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppv, out IntPtr ppidlLast);

        [DllImport("shell32.dll")]
        public static extern int ILGetSize(IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern void ILFree(IntPtr pidl);
    }

    /// <summary>
    /// The shell's folder interface; the panes only name its IID (SHBindToParent).
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    public interface IShellFolder
    {
    }

    /// <summary>
    /// HRESULTs the shell calls return.
    /// </summary>
    public static class WinError
    {
        public const uint S_OK = 0;
    }
}
