using System;
using System.Runtime.InteropServices;
using WizQtInterop.WizRPCInterop;

namespace PIIScanner.WPFUI.Utils
{
    /// <summary>
    /// The host's native shared services (session, nag, licence, pickers, usage log), routed to
    /// the 32-bit or 64-bit library by the process bitness. The licence check is theirs: nothing
    /// here answers for them.
    /// </summary>
    internal static class QuavoTorMethods
    {
        #region WzSharedServices32.dll
        /// <summary>
        /// Each export has the same name in the 32-bit and 64-bit libraries. ExactSpelling binds
        /// that name as written, with no A or W suffix tried. CharSet.Unicode passes the strings as
        /// UTF-16.
        /// </summary>
        [DllImport("WzSharedServices32.dll", EntryPoint = "CreateSession", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateSession32(int appletId, string mode, string commandLine);

        [DllImport("WzSharedServices32.dll", EntryPoint = "DestroySession", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern void DestroySession32(IntPtr session);

        [DllImport("WzSharedServices32.dll", EntryPoint = "ShowNag", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowNag32(IntPtr hwnd);

        /// <summary>
        /// status is passed by reference so the library can write the result into the caller's
        /// variable.
        /// </summary>
        [DllImport("WzSharedServices32.dll", EntryPoint = "GetLicenseStatus", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern void GetLicenseStatus32(IntPtr hwnd, ref int status);

        [DllImport("WzSharedServices32.dll", EntryPoint = "CheckLicense", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CheckLicense32(IntPtr hwnd);

        /// <summary>
        /// items is marked In and Out, so the picker's changes to the array's elements reach the
        /// caller's array. The bool parameters carry no MarshalAs and go as 4-byte BOOLs.
        /// </summary>
        [DllImport("WzSharedServices32.dll", EntryPoint = "FileSelection", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FileSelection32(IntPtr hwnd, string title, string buttonCaption, string filter, WzCloudItem4 defaultFolder, [In, Out] WzCloudItem4[] items, ref int count, bool allowCloud, bool allowLocal, bool multiSelect, bool showFolders, bool saveMode, bool allowZip);

        [DllImport("WzSharedServices32.dll", EntryPoint = "DestinationFolderSelection", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestinationFolderSelection32(IntPtr hwnd, string title, string buttonCaption, WzCloudItem4 defaultFolder, ref WzCloudItem4 folder, bool allowCloud, bool allowLocal, bool allowNewFolder, bool allowZip);

        [DllImport("WzSharedServices32.dll", EntryPoint = "LogAppletFeatureEvent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool LogAppletFeatureEvent32(string eventName, string eventProperties);

        #endregion

        #region WzSharedServices64.dll
        /// <summary>
        /// This region mirrors the 32-bit one entry for entry. A signature change must be made in
        /// both, or one bitness calls the export with the wrong arguments.
        /// </summary>
        [DllImport("WzSharedServices64.dll", EntryPoint = "CreateSession", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateSession64(int appletId, string mode, string commandLine);

        [DllImport("WzSharedServices64.dll", EntryPoint = "DestroySession", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern void DestroySession64(IntPtr session);

        [DllImport("WzSharedServices64.dll", EntryPoint = "ShowNag", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowNag64(IntPtr hwnd);

        [DllImport("WzSharedServices64.dll", EntryPoint = "GetLicenseStatus", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern void GetLicenseStatus64(IntPtr hwnd, ref int status);

        [DllImport("WzSharedServices64.dll", EntryPoint = "CheckLicense", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CheckLicense64(IntPtr hwnd);

        [DllImport("WzSharedServices64.dll", EntryPoint = "FileSelection", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FileSelection64(IntPtr hwnd, string title, string buttonCaption, string filter, WzCloudItem4 defaultFolder, [In, Out] WzCloudItem4[] items, ref int count, bool allowCloud, bool allowLocal, bool multiSelect, bool showFolders, bool saveMode, bool allowZip);

        [DllImport("WzSharedServices64.dll", EntryPoint = "DestinationFolderSelection", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestinationFolderSelection64(IntPtr hwnd, string title, string buttonCaption, WzCloudItem4 defaultFolder, ref WzCloudItem4 folder, bool allowCloud, bool allowLocal, bool allowNewFolder, bool allowZip);

        [DllImport("WzSharedServices64.dll", EntryPoint = "LogAppletFeatureEvent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool LogAppletFeatureEvent64(string eventName, string eventProperties);

        #endregion

        /// <summary>
        /// IntPtr.Size is decided by the running process, so the same build picks its library by
        /// how it was launched. P/Invoke binds on the first call, so only the library of the
        /// running bitness is ever loaded. A missing library raises DllNotFoundException at that
        /// first call, not at startup.
        /// </summary>
        internal static bool Is32Bit()
        {
            return IntPtr.Size == 4;
        }

        /// <summary>
        /// The handle is opaque here; it is only handed back to DestroySession through the same
        /// library.
        /// </summary>
        public static IntPtr CreateSession(int appletId, string mode, string commandLine)
        {
            if (Is32Bit())
            {
                return CreateSession32(appletId, mode, commandLine);
            }
            else
            {
                return CreateSession64(appletId, mode, commandLine);
            }
        }

        public static void DestroySession(IntPtr session)
        {
            if (Is32Bit())
            {
                DestroySession32(session);
            }
            else
            {
                DestroySession64(session);
            }
        }

        public static bool ShowNag(IntPtr hwnd)
        {
            if (Is32Bit())
            {
                return ShowNag32(hwnd);
            }
            else
            {
                return ShowNag64(hwnd);
            }
        }

        public static void GetLicenseStatus(IntPtr hwnd, ref int status)
        {
            if (Is32Bit())
            {
                GetLicenseStatus32(hwnd, ref status);
            }
            else
            {
                GetLicenseStatus64(hwnd, ref status);
            }
        }

        public static bool CheckLicense(IntPtr hwnd)
        {
            if (Is32Bit())
            {
                return CheckLicense32(hwnd);
            }
            else
            {
                return CheckLicense64(hwnd);
            }
        }

        /// <summary>
        /// items and count go through unchanged by reference, so whatever the picker writes reaches
        /// the caller.
        /// </summary>
        public static bool FileSelection(IntPtr hwnd, string title, string buttonCaption, string filter, WzCloudItem4 defaultFolder, WzCloudItem4[] items, ref int count, bool allowCloud, bool allowLocal, bool multiSelect, bool showFolders, bool saveMode, bool allowZip)
        {
            if (Is32Bit())
            {
                return FileSelection32(hwnd, title, buttonCaption, filter, defaultFolder, items, ref count, allowCloud, allowLocal, multiSelect, showFolders, saveMode, allowZip);
            }
            else
            {
                return FileSelection64(hwnd, title, buttonCaption, filter, defaultFolder, items, ref count, allowCloud, allowLocal, multiSelect, showFolders, saveMode, allowZip);
            }
        }

        public static bool DestinationFolderSelection(IntPtr hwnd, string title, string buttonCaption, WzCloudItem4 defaultFolder, ref WzCloudItem4 folder, bool allowCloud, bool allowLocal, bool allowNewFolder, bool allowZip)
        {
            if (Is32Bit())
            {
                return DestinationFolderSelection32(hwnd, title, buttonCaption, defaultFolder, ref folder, allowCloud, allowLocal, allowNewFolder, allowZip);
            }
            else
            {
                return DestinationFolderSelection64(hwnd, title, buttonCaption, defaultFolder, ref folder, allowCloud, allowLocal, allowNewFolder, allowZip);
            }
        }

        /// <summary>
        /// Callers that must not fail on a missing library wrap this call, as TrackHelper does.
        /// </summary>
        public static bool LogAppletFeatureEvent(string eventName, string eventProperties)
        {
            if (Is32Bit())
            {
                return LogAppletFeatureEvent32(eventName, eventProperties);
            }
            else
            {
                return LogAppletFeatureEvent64(eventName, eventProperties);
            }
        }
    }
}
