/*
 * Binds the shell calls that turn a known folder or a parsing name into an IShellItem and read its
 * names, with SIGDN choosing which form of name GetDisplayName returns. The DllImport functions
 * return the HRESULT as an int, so the caller has to check for a negative value itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

// The shell interfaces and calls the portable-device service makes (shobjidl.h; shell32, ole32).
// Windows-only.
namespace ShellAPI
{
    public enum SIGDN : uint
    {
        NORMALDISPLAY = 0,
        /// <summary>
        /// PARENTRELATIVEPARSING asks for the parsing name within the parent,
        /// DESKTOPABSOLUTEPARSING for the full parsing path, and FILESYSPATH for a file-system
        /// path, which items outside the file system do not have.
        /// </summary>
        PARENTRELATIVEPARSING = 0x80018001,
        DESKTOPABSOLUTEPARSING = 0x80028000,
        FILESYSPATH = 0x80058000,
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
    public interface IShellItem
    {
        void BindToHandler(IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid bhid, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        void GetParent(out IShellItem ppsi);
        /// <summary>
        /// The shell allocates the name; the LPWStr out marshaling copies it into a managed string
        /// and frees the native memory.
        /// </summary>
        void GetDisplayName(SIGDN sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
        void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);
        void Compare(IShellItem psi, uint hint, out int piOrder);
    }

    [Flags]
    public enum KNOWN_FOLDER_FLAG : uint
    {
        KF_FLAG_DEFAULT = 0x00000000,
    }

    public static class KnownFolderID
    {
        /// <summary>FOLDERID_ComputerFolder ("This PC").</summary>
        public static readonly Guid ComputerFolder = new Guid("0AC0837C-BBF8-452A-850D-79D08E667CA7");
    }

    public static partial class NativeMethods
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHCreateItemInKnownFolder([MarshalAs(UnmanagedType.LPStruct)] Guid kfid, KNOWN_FOLDER_FLAG dwKFFlags,
            string pszItem, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItem ppv);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHCreateItemFromParsingName(string pszPath, IBindCtx pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItem ppv);

        [DllImport("ole32.dll")]
        public static extern int CreateBindCtx(int reserved, out IBindCtx ppbc);
    }
}
