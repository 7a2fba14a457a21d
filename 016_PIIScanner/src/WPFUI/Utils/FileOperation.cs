/*
 * Provides file and path helpers for the scanner UI. The data-folder properties resolve per-user
 * folders under LocalApplicationData, named after the entry assembly's product attribute, and
 * create any missing folder on every read. A single working folder under the system temp path is
 * created by MakeGlobalTempDir, remembered in a static field and removed by DeleteGlobalTempDir.
 * Other helpers copy files or folder trees filtered by a caller-supplied predicate, build default
 * interop cloud-item records and deserialize XML into a typed object. MainWindowFinder separately
 * returns the first visible, unowned top-level window found for a given process id.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using WizQtInterop.WizRPCInterop;

namespace PIIScanner.WPFUI.Utils
{
    internal static class FileOperation
    {
        public static string ProductName
        {
            get
            {
                // Reads the product attribute by reflection on every access; null means no
                // attribute, and callers then use the parent folder without a product subfolder.
                AssemblyProductAttribute attribute = Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute)) as AssemblyProductAttribute;
                if (attribute != null)
                {
                    return attribute.Product;
                }
                return null;
            }
        }

        public static String LocalUserDataPath
        {
            get
            {
                string result = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // For a product named "Scanner" the result is LocalApplicationData\Scanner; an
                // empty or missing product name leaves the base folder itself.
                if (!String.IsNullOrEmpty(ProductName))
                {
                    result = System.IO.Path.Combine(result, ProductName);
                }
                if (!Directory.Exists(result))
                    Directory.CreateDirectory(result);
                return result;
            }
        }

        public static string LocalPIIDataPath
        {
            get
            {
                // LocalUserDataPath has already ensured the parent exists, so only this last level
                // may still need creating.
                string result = System.IO.Path.Combine(LocalUserDataPath, "PIIScheduledScanner");
                if (!Directory.Exists(result))
                    Directory.CreateDirectory(result);
                return result;
            }
        }

        /// <summary>
        /// Stays empty until MakeGlobalTempDir succeeds; DeleteGlobalTempDir treats empty as
        /// nothing to remove.
        /// </summary>
        private static string _globalTempDir = string.Empty;
        public static string GlobalTempDir
        {
            get { return FileOperation._globalTempDir; }
            private set { FileOperation._globalTempDir = value; }
        }

        /// <summary>
        /// unchecked is required because 0x80070005 exceeds int.MaxValue, so the bits are
        /// reinterpreted as a negative int HRESULT.
        /// </summary>
        public const int FileAccessDeniedErrorCode = unchecked((int)0x80070005);
        /// <summary>
        /// Win32 error codes for sharing and lock violations.
        /// </summary>
        private const int ERROR_SHARING_VIOLATION = 32;
        private const int ERROR_LOCK_VIOLATION = 33;

        /// <summary>
        /// Returns false if the system temp path is empty or CreateTempFolder gives up after its
        /// attempts; the temp path is passed as the parent folder, not as a name prefix.
        /// </summary>
        public static bool MakeGlobalTempDir()
        {
            string systemTempPath = System.IO.Path.GetTempPath();
            if (systemTempPath == null || systemTempPath == string.Empty)
            {
                return false;
            }
            GlobalTempDir = FileOperation.CreateTempFolder(systemTempPath);
            if (GlobalTempDir == null || GlobalTempDir == string.Empty)
            {
                return false;
            }
            return true;
        }

        public static bool DeleteGlobalTempDir()
        {
            // A folder that was never made or is already gone counts as success, so repeated calls
            // return true.
            if (String.IsNullOrEmpty(_globalTempDir) || !Directory.Exists(_globalTempDir))
            {
                return true;
            }

            try
            {
                DirectoryInfo di = new DirectoryInfo(_globalTempDir);
                // Recursive delete; any IO or permission error returns false and leaves the field
                // pointing at the folder.
                di.Delete(true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Each attempt names the folder from the low 16 bits of the current tick count plus the
        /// attempt index, reading the clock again every time. Directory.CreateDirectory succeeds on
        /// a folder that already exists, so the loop only moves on when creation throws, such as on
        /// access or path errors.
        /// </summary>
        public static string CreateTempFolder(string tempPrefix)
        {
            int max = 100; // !important; set max number of try
            String pathFolder;
            String nextFile;

            for (int i = 0; i < max; i++)
            {
                string filename = "wzpii" + "{0:x4}";

                // With a low word of 0x1a2b, attempt 0 gives "wzpii1a2b" and attempt 1 gives
                // "wzpii1a2c". The sum is an int, so 0xffff + 1 prints as "wzpii10000", five
                // digits.
                nextFile = string.Format(filename, FileOperation.LOWORD(DateTime.Now.Ticks) + i);
                pathFolder = Path.Combine(tempPrefix, nextFile);
                try
                {
                    Directory.CreateDirectory(pathFolder);
                    return pathFolder;
                }
                catch (Exception)
                {
                    continue;
                }
            }
            // Reached only after all 100 attempts threw.
            return String.Empty;
        }

        public static UInt16 LOWORD(Int64 value)
        {
            // Keeps bits 0 to 15 only; for example 0x12345678 becomes 0x5678.
            return (UInt16)(value & 0xffff);
        }

        public static String GetNewScanFileName()
        {
            // Produces a braced, uppercase, hyphenated GUID name with a .pis extension inside the
            // PII data folder, creating that folder if needed.
            return System.IO.Path.Combine(LocalPIIDataPath, "{" + Guid.NewGuid().ToString().ToUpper() + "}.pis");
        }

        /// <summary>
        /// Predicate deciding whether a given file is copied.
        /// </summary>
        public delegate bool MeetSettingCheck(FileInfo fileInfo);

        /// <summary>
        /// count is shared by reference across the recursion, so it totals files copied in the
        /// whole tree. On failure, files already copied stay in place and count reflects them.
        /// </summary>
        public static bool CopyFolder(string sourcePath, string targetPath, bool recursive, MeetSettingCheck check, ref int count)
        {
            try
            {
                if (!Directory.Exists(sourcePath))
                {
                    return false;
                }

                DirectoryInfo dir = new DirectoryInfo(sourcePath);
                // The target is created before any file is checked, so it exists even if nothing
                // here passes the predicate.
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                foreach (FileInfo file in dir.GetFiles())
                {
                    if (check.Invoke(file))
                    {
                        string filefullname = Path.Combine(targetPath, file.Name);
                        EDPHelper.FileCopy(file.FullName, filefullname, true);
                        count++;
                    }
                }
                if (recursive)
                {
                    foreach (DirectoryInfo dirinfo in dir.GetDirectories())
                    {
                        string subfilefullname = Path.Combine(targetPath, dirinfo.Name);

                        // Subfolders with no matching file anywhere beneath them are skipped, so
                        // empty branches are not recreated in the target. The predicate can run
                        // more than once per file, because the tree is scanned here and then again
                        // while copying.
                        if (ShouldCopyDirectory(dirinfo, check))
                        {
                            if (!CopyFolder(dirinfo.FullName, subfilefullname, recursive, check, ref count))
                            {
                                // A failing subfolder aborts the remaining siblings and returns
                                // false up the whole recursion.
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Depth-first search that stops at the first matching file. Enumeration exceptions
        /// propagate into CopyFolder's catch.
        /// </summary>
        private static bool ShouldCopyDirectory(DirectoryInfo directory, MeetSettingCheck check)
        {
            foreach (FileInfo file in directory.GetFiles())
            {
                if (check.Invoke(file))
                {
                    return true;
                }
            }

            foreach (DirectoryInfo subDir in directory.GetDirectories())
            {
                if (ShouldCopyDirectory(subDir, check))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the file passed the check and was copied. A rejected file and any
        /// exception both return false, and the target folder may already have been created in
        /// either case.
        /// </summary>
        public static bool CopyFile(String srcFile, String targetPath, MeetSettingCheck check, ref int count)
        {
            try
            {
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                FileInfo file = new FileInfo(srcFile);
                if (check.Invoke(file))
                {
                    EDPHelper.FileCopy(srcFile, Path.Combine(targetPath, Path.GetFileName(srcFile)), true);
                    count++;
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns a record with every field null, zero or false: both timestamps are all-zero
        /// SYSTEMTIME values and the profile is set to the local-drive provider id. Callers fill in
        /// only what they need.
        /// </summary>
        public static WzCloudItem4 InitWzCloudItem()
        {
            WzProfile2 profile = new WzProfile2();
            profile.authId = null;
            profile.Id = ElviNixProviderIDs.SPID_LOCAL_DRIVE;
            profile.name = null;

            SYSTEMTIME systemTime = new SYSTEMTIME();
            systemTime.wYear = 0;
            systemTime.wMonth = 0;
            systemTime.wDay = 0;
            systemTime.wDayOfWeek = 0;
            systemTime.wHour = 0;
            systemTime.wMinute = 0;
            systemTime.wSecond = 0;
            systemTime.wMilliseconds = 0;

            SYSTEMTIME modifiedTime = new SYSTEMTIME();
            modifiedTime.wYear = 0;
            modifiedTime.wMonth = 0;
            modifiedTime.wDay = 0;
            modifiedTime.wDayOfWeek = 0;
            modifiedTime.wHour = 0;
            modifiedTime.wMinute = 0;
            modifiedTime.wSecond = 0;
            modifiedTime.wMilliseconds = 0;

            WzCloudItem4 wzCloudItem4 = new WzCloudItem4(); //notice this is WzCloudItem4, NOT WzCloudItem
            wzCloudItem4.profile = profile;
            wzCloudItem4.itemId = null;
            wzCloudItem4.parentId = null;
            wzCloudItem4.name = null;
            wzCloudItem4.path = null;
            wzCloudItem4.length = 0;
            wzCloudItem4.isFolder = false;
            wzCloudItem4.isDownloadable = false;
            wzCloudItem4.created = systemTime;
            wzCloudItem4.modified = modifiedTime;
            return wzCloudItem4;
        }

        public static WzCloudItem4 GetOpenPickerDefaultFolder()
        {
            WzCloudItem4 wzCloudItem4 = InitWzCloudItem();
            // Uses the user's Personal (Documents) folder path as the item id, so the picker opens
            // there.
            wzCloudItem4.itemId = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            wzCloudItem4.profile.authId = "30"; // this is the type

            return wzCloudItem4;
        }

        /// <summary>
        /// result is assigned only after deserialization succeeds, so on a missing file, a
        /// malformed document or a type mismatch it keeps its previous value and false is returned.
        /// </summary>
        public static bool LoadXml<T>(String xmlPath, ref T result)
        {
            try
            {
                using (FileStream fileStream = new FileStream(xmlPath, FileMode.Open))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    result = (T)xmlSerializer.Deserialize(fileStream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Search state lives in instance fields written by FindMainWindow and read by the callback, so
    /// an instance serves one search at a time.
    /// </summary>
    internal class MainWindowFinder
    {
        IntPtr bestHandle;
        int processId;

        public IntPtr FindMainWindow(int processId)
        {
            // Reset so a search with no match returns IntPtr.Zero rather than a handle from an
            // earlier call.
            bestHandle = IntPtr.Zero;
            this.processId = processId;

            PIIScanner.Utils.NativeMethods.EnumThreadWindowsCallback callback = new PIIScanner.Utils.NativeMethods.EnumThreadWindowsCallback(EnumWindowsCallback);
            PIIScanner.Utils.NativeMethods.EnumWindows(callback, IntPtr.Zero);
            // Native code holds only a function pointer, so the delegate must stay reachable until
            // EnumWindows returns, or the GC could collect it mid-enumeration.
            GC.KeepAlive(callback);

            return bestHandle;
        }

        // Return true if the window is a main window.
        bool IsMainWindow(IntPtr handle)
        {
            // A main window here means one with no owner window that is also visible.
            if (PIIScanner.Utils.NativeMethods.GetWindow(new HandleRef(this, handle), PIIScanner.Utils.NativeMethods.GW_OWNER) != IntPtr.Zero
                || !PIIScanner.Utils.NativeMethods.IsWindowVisible(new HandleRef(this, handle).Handle))
            {
                return false;
            }

            return true;
        }

        // Enum the windows of all processes, find the handle of main window.
        bool EnumWindowsCallback(IntPtr handle, IntPtr extraParameter)
        {
            int processId;

            PIIScanner.Utils.NativeMethods.GetWindowThreadProcessId(new HandleRef(this, handle), out processId);
            if (processId == this.processId && IsMainWindow(handle))
            {
                bestHandle = handle;
                // Returning false stops EnumWindows, so the first matching window encountered
                // wins.
                return false;
            }

            return true;
        }
    }
}
