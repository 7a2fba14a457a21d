/*
 * Declares sequential-layout structs that mirror native memory, so their field order is their
 * layout and must not change. A cloud item nests a profile and two SYSTEMTIME stamps. Each string
 * field marshals as a pointer to a wide (UTF-16) string.
 */
using System.Runtime.InteropServices;

namespace WizQtInterop.WizRPCInterop
{
    /// <summary>
    /// Interop structs of the host's picker (shared services FileSelection and
    /// DestinationFolderSelection), with the fields the scanner fills and reads.
    /// </summary>
    public enum ElviNixProviderIDs
    {
        SPID_UNKNOWN = 0,
        SPID_LOCAL_DRIVE = 1,
    }

    /// <summary>
    /// The eight ushort fields, in this order, match the Win32 SYSTEMTIME layout of 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WzProfile2
    {
        public ElviNixProviderIDs Id;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string authId;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string name;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WzCloudItem4
    {
        public WzProfile2 profile;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string itemId;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string parentId;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string path;
        public long length;
        /// <summary>
        /// UnmanagedType.Bool marshals each flag as a 4-byte Win32 BOOL, so the native fields must
        /// be 4 bytes wide.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool isFolder;
        [MarshalAs(UnmanagedType.Bool)]
        public bool isDownloadable;
        public SYSTEMTIME created;
        public SYSTEMTIME modified;
    }
}
