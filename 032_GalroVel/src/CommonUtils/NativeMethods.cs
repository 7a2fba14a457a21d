using System;
using System.Runtime.InteropServices;

namespace GalroVel.CommonUtils
{
    /// <summary>
    /// The background tools' native helpers in the main program's WzBGTools32/64.dll: the
    /// schedule-for-deletion (S4DEL) and directory (DIRX) managers, cloud downloads and zip
    /// entries, plus shlwapi's logical string compare. Each call goes to the library of the
    /// process bitness (NativeMethodsAgent).
    /// </summary>
    public static class NativeMethods
    {
        public const int IDOK = 1;
        public const int IDCANCEL = 2;
        public const int IDIGNORE = 5;
        public const int ERROR_ACCESS_DENIED = 5;

        public enum ElviNixProviderIDs
        {
            SPID_UNKNOWN = 0,
        }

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
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string authId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string name;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WzCloudItem4
        {
            public WzProfile2 profile;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string itemId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string parentId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string path;
            public long length;
            [MarshalAs(UnmanagedType.Bool)]
            public bool isFolder;
            [MarshalAs(UnmanagedType.Bool)]
            public bool isDownloadable;
            public SYSTEMTIME created;
            public SYSTEMTIME modified;
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrCmpLogicalW")]
        public static extern int StrCmpLogical(string psz1, string psz2);

        public static IntPtr CreateS4DELManager()
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.CreateS4DELManager32() : NativeMethodsAgent.CreateS4DELManager64();
        }

        public static bool InitS4DELManager(IntPtr manager)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.InitS4DELManager32(manager) : NativeMethodsAgent.InitS4DELManager64(manager);
        }

        public static void DeleteS4DELManager(IntPtr manager)
        {
            if (NativeMethodsAgent.Is32Bit()) NativeMethodsAgent.DeleteS4DELManager32(manager); else NativeMethodsAgent.DeleteS4DELManager64(manager);
        }

        public static bool InitDIRXManager()
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.InitDIRXManager32() : NativeMethodsAgent.InitDIRXManager64();
        }

        public static void UnInitDIRXManager()
        {
            if (NativeMethodsAgent.Is32Bit()) NativeMethodsAgent.UnInitDIRXManager32(); else NativeMethodsAgent.UnInitDIRXManager64();
        }

        public static bool IsDeletionScheduleEntryByPath(IntPtr manager, string path)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.IsDeletionScheduleEntryByPath32(manager, path) : NativeMethodsAgent.IsDeletionScheduleEntryByPath64(manager, path);
        }

        public static bool IsDeletionScheduleEntry(IntPtr manager, int spid, string authId, string serverName, string itemId)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.IsDeletionScheduleEntry32(manager, spid, authId, serverName, itemId) : NativeMethodsAgent.IsDeletionScheduleEntry64(manager, spid, authId, serverName, itemId);
        }

        public static bool GetCurrentFileExpirationSettings(IntPtr manager, IntPtr hwnd, out int expireDays, out int wipe, int isCloud, out int canceled, int flags)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.GetCurrentFileExpirationSettings32(manager, hwnd, out expireDays, out wipe, isCloud, out canceled, flags) : NativeMethodsAgent.GetCurrentFileExpirationSettings64(manager, hwnd, out expireDays, out wipe, isCloud, out canceled, flags);
        }

        public static bool DownloadItemsRangeFromCloud(IntPtr provider, IntPtr hwnd, ref WzCloudItem4 item, string folder, long offset, long length, long flags)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.DownloadItemsRangeFromCloud32(provider, hwnd, ref item, folder, offset, length, flags) : NativeMethodsAgent.DownloadItemsRangeFromCloud64(provider, hwnd, ref item, folder, offset, length, flags);
        }

        public static bool CreateVirtualArchiveByCloudItem(IntPtr provider, IntPtr hwnd, ref WzCloudItem4 item, string folder)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.CreateVirtualArchiveByCloudItem32(provider, hwnd, ref item, folder) : NativeMethodsAgent.CreateVirtualArchiveByCloudItem64(provider, hwnd, ref item, folder);
        }

        public static bool LoadZipEntries(WzCloudItem4[] entries, out int count, string zipPath)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.LoadZipEntries32(entries, out count, zipPath) : NativeMethodsAgent.LoadZipEntries64(entries, out count, zipPath);
        }

        public static bool IsImageFile(string path)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.IsImageFile32(path) : NativeMethodsAgent.IsImageFile64(path);
        }

        public static bool IsPreviewSupported(string path)
        {
            return NativeMethodsAgent.Is32Bit() ? NativeMethodsAgent.IsPreviewSupported32(path) : NativeMethodsAgent.IsPreviewSupported64(path);
        }
    }

    /// <summary>
    /// The 32-bit and 64-bit imports behind NativeMethods.
    /// </summary>
    public static class NativeMethodsAgent
    {
        private const string Dll32 = "WzBGTools32.dll";
        private const string Dll64 = "WzBGTools64.dll";

        internal static bool Is32Bit()
        {
            return IntPtr.Size == 4;
        }

        [DllImport(Dll32, EntryPoint = "CreateS4DELManager")] internal static extern IntPtr CreateS4DELManager32();
        [DllImport(Dll64, EntryPoint = "CreateS4DELManager")] internal static extern IntPtr CreateS4DELManager64();
        [DllImport(Dll32, EntryPoint = "InitS4DELManager")] internal static extern bool InitS4DELManager32(IntPtr manager);
        [DllImport(Dll64, EntryPoint = "InitS4DELManager")] internal static extern bool InitS4DELManager64(IntPtr manager);
        [DllImport(Dll32, EntryPoint = "DeleteS4DELManager")] internal static extern void DeleteS4DELManager32(IntPtr manager);
        [DllImport(Dll64, EntryPoint = "DeleteS4DELManager")] internal static extern void DeleteS4DELManager64(IntPtr manager);
        [DllImport(Dll32, EntryPoint = "InitDIRXManager")] internal static extern bool InitDIRXManager32();
        [DllImport(Dll64, EntryPoint = "InitDIRXManager")] internal static extern bool InitDIRXManager64();
        [DllImport(Dll32, EntryPoint = "UnInitDIRXManager")] internal static extern void UnInitDIRXManager32();
        [DllImport(Dll64, EntryPoint = "UnInitDIRXManager")] internal static extern void UnInitDIRXManager64();
        [DllImport(Dll32, EntryPoint = "IsDeletionScheduleEntryByPath", CharSet = CharSet.Unicode)] internal static extern bool IsDeletionScheduleEntryByPath32(IntPtr manager, string path);
        [DllImport(Dll64, EntryPoint = "IsDeletionScheduleEntryByPath", CharSet = CharSet.Unicode)] internal static extern bool IsDeletionScheduleEntryByPath64(IntPtr manager, string path);
        [DllImport(Dll32, EntryPoint = "IsDeletionScheduleEntry", CharSet = CharSet.Unicode)] internal static extern bool IsDeletionScheduleEntry32(IntPtr manager, int spid, string authId, string serverName, string itemId);
        [DllImport(Dll64, EntryPoint = "IsDeletionScheduleEntry", CharSet = CharSet.Unicode)] internal static extern bool IsDeletionScheduleEntry64(IntPtr manager, int spid, string authId, string serverName, string itemId);
        [DllImport(Dll32, EntryPoint = "GetCurrentFileExpirationSettings")] internal static extern bool GetCurrentFileExpirationSettings32(IntPtr manager, IntPtr hwnd, out int expireDays, out int wipe, int isCloud, out int canceled, int flags);
        [DllImport(Dll64, EntryPoint = "GetCurrentFileExpirationSettings")] internal static extern bool GetCurrentFileExpirationSettings64(IntPtr manager, IntPtr hwnd, out int expireDays, out int wipe, int isCloud, out int canceled, int flags);
        [DllImport(Dll32, EntryPoint = "DownloadItemsRangeFromCloud", CharSet = CharSet.Unicode)] internal static extern bool DownloadItemsRangeFromCloud32(IntPtr provider, IntPtr hwnd, ref NativeMethods.WzCloudItem4 item, string folder, long offset, long length, long flags);
        [DllImport(Dll64, EntryPoint = "DownloadItemsRangeFromCloud", CharSet = CharSet.Unicode)] internal static extern bool DownloadItemsRangeFromCloud64(IntPtr provider, IntPtr hwnd, ref NativeMethods.WzCloudItem4 item, string folder, long offset, long length, long flags);
        [DllImport(Dll32, EntryPoint = "CreateVirtualArchiveByCloudItem", CharSet = CharSet.Unicode)] internal static extern bool CreateVirtualArchiveByCloudItem32(IntPtr provider, IntPtr hwnd, ref NativeMethods.WzCloudItem4 item, string folder);
        [DllImport(Dll64, EntryPoint = "CreateVirtualArchiveByCloudItem", CharSet = CharSet.Unicode)] internal static extern bool CreateVirtualArchiveByCloudItem64(IntPtr provider, IntPtr hwnd, ref NativeMethods.WzCloudItem4 item, string folder);
        [DllImport(Dll32, EntryPoint = "LoadZipEntries", CharSet = CharSet.Unicode)] internal static extern bool LoadZipEntries32([In, Out] NativeMethods.WzCloudItem4[] entries, out int count, string zipPath);
        [DllImport(Dll64, EntryPoint = "LoadZipEntries", CharSet = CharSet.Unicode)] internal static extern bool LoadZipEntries64([In, Out] NativeMethods.WzCloudItem4[] entries, out int count, string zipPath);
        [DllImport(Dll32, EntryPoint = "IsImageFile", CharSet = CharSet.Unicode)] internal static extern bool IsImageFile32(string path);
        [DllImport(Dll64, EntryPoint = "IsImageFile", CharSet = CharSet.Unicode)] internal static extern bool IsImageFile64(string path);
        [DllImport(Dll32, EntryPoint = "IsPreviewSupported", CharSet = CharSet.Unicode)] internal static extern bool IsPreviewSupported32(string path);
        [DllImport(Dll64, EntryPoint = "IsPreviewSupported", CharSet = CharSet.Unicode)] internal static extern bool IsPreviewSupported64(string path);
    }
}
