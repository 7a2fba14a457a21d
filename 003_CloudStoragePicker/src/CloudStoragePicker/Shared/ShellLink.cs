using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ShellAPI
{
    /// <summary>
    /// The shell's link object (CLSID_ShellLink): created with new, used through IShellLinkW and,
    /// to write the .lnk file, IPersistFile. Windows only.
    /// </summary>
    [ComImport]
    [Guid("00021401-0000-0000-C000-000000000046")]
    public class ShellLink
    {
    }

    /// <summary>
    /// The shell's IShellLinkW, in its vtable order. The methods return the HRESULT (0 is S_OK).
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F9-0000-0000-C000-000000000046")]
    public interface IShellLinkW
    {
        [PreserveSig]
        uint GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
        [PreserveSig]
        uint GetIDList(out IntPtr ppidl);
        [PreserveSig]
        uint SetIDList(IntPtr pidl);
        [PreserveSig]
        uint GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
        [PreserveSig]
        uint SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
        [PreserveSig]
        uint GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
        [PreserveSig]
        uint SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
        [PreserveSig]
        uint GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
        [PreserveSig]
        uint SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
        [PreserveSig]
        uint GetHotkey(out short pwHotkey);
        [PreserveSig]
        uint SetHotkey(short wHotkey);
        [PreserveSig]
        uint GetShowCmd(out int piShowCmd);
        [PreserveSig]
        uint SetShowCmd(int iShowCmd);
        [PreserveSig]
        uint GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
        [PreserveSig]
        uint SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
        [PreserveSig]
        uint SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
        [PreserveSig]
        uint Resolve(IntPtr hwnd, uint fFlags);
        [PreserveSig]
        uint SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    }

    /// <summary>
    /// COM's IPersistFile (IPersist's GetClassID first), returning the HRESULT so that callers can
    /// test the Save.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010b-0000-0000-C000-000000000046")]
    public interface IPersistFile
    {
        [PreserveSig]
        uint GetClassID(out Guid pClassID);
        [PreserveSig]
        uint IsDirty();
        [PreserveSig]
        uint Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, uint dwMode);
        [PreserveSig]
        uint Save([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [MarshalAs(UnmanagedType.Bool)] bool fRemember);
        [PreserveSig]
        uint SaveCompleted([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);
        [PreserveSig]
        uint GetCurFile([MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName);
    }

    public static partial class NativeMethods
    {
        /// <summary>
        /// Whether the file or folder exists (the shell's PathFileExists).
        /// </summary>
        public static bool PathFileExists(string path)
        {
            return CloudStoragePicker.NativeMethods.PathFileExists(path);
        }
    }
}
