/*
 * Shared static state and helpers for the updater: the current app, component and .NET target,
 * download URLs built from dipus.xml in the install folder, locale-name lookups, icon dialogs, and
 * closing the running main application. CurrentComponent drives GetComponentName, which feeds file
 * names, process matching and URLs. WaitRunningQuavoTorClose calls TryShutdownQuavoTor, which
 * signals a named event, closes nag dialogs and main windows, and checks for leftover helper
 * processes. It then keeps offering a retry dialog while a matching process still runs.
 * DoQuavoTorLicense accepts a per-user protected day stamp; otherwise it runs the installed
 * executable with a check switch and reads its exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using DormeTix.WPFUI;

namespace DormeTix
{
    public static class CommonUtil
    {
        public static AppID CurrentApp = AppID.QuavoTor;
        /// <summary>
        /// The DormeTix value maps to the name "QuavoTor" in GetComponentName, so every name-based
        /// lookup targets the main application's files.
        /// </summary>
        public static ComponentID CurrentComponent = ComponentID.DormeTix;

        public const string OnlyCheckCmd = "/onlycheck";
        public const string OnlyCheckLazyCmd = "/onlychecklazy";
        public const string PromptUserIfNoUpdateCmd = "/shownoupdate";
        public const string UpdateCmd = "/update";
        public const string ScheduleTaskCmd = "/schedule";

        public static string StubUpdateExeName = "StubUpdate";
        public static string DormeTixExeName = "WzUpdater";
        /// <summary>
        /// Owner window passed to the retry dialog in WaitRunningQuavoTorClose; it stays zero
        /// unless assigned elsewhere.
        /// </summary>
        public static IntPtr QuavoTorHandle = IntPtr.Zero;

        /// <summary>
        /// Selects the %net% token used in package URLs through GetDotNetVersionName.
        /// </summary>
        public static DotNetVer CurrentDotNetVer = DotNetVer.DotNet46;

        /// <summary>
        /// Returns the parent entry from dipus.xml in the install folder, or an empty string when
        /// the file cannot be loaded.
        /// </summary>
        public static string GetAppName()
        {
            string filepath = System.IO.Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig dipusConfig = new DipusConfig();
            if (XmlUtil.LoadConfig(filepath, ref dipusConfig))
            {
                return dipusConfig.parent;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unknown component IDs return an empty string rather than throwing.
        /// </summary>
        public static string GetComponentName()
        {
            switch (CurrentComponent)
            {
                case ComponentID.PdfUtil:
                    return "PdfUtil";
                case ComponentID.ImgUtil:
                    return "ImgUtil";
                case ComponentID.Sbkup:
                    return "Sbkup";
                case ComponentID.AsposeLibs:
                    return "AsposeLibs";
                case ComponentID.DormeTix:
                    return "QuavoTor";
                default:
                    return string.Empty;
            }
        }

        public static string GetDotNetVersionName()
        {
            switch (CurrentDotNetVer)
            {
                case DotNetVer.DotNet46: return "net46";
                case DotNetVer.DotNet461: return "net461";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Exact, case-insensitive match against three applet names; a null name throws.
        /// </summary>
        public static bool CheckAppletName(string name)
        {
            return name.ToLower().Equals("pdfutil") || name.ToLower(CultureInfo.InvariantCulture).Equals("imgutil") || name.ToLower().Equals("sbkup");
        }

        public static bool CheckQuavoTorName(string name)
        {
            return name.ToLower().Equals("quavotor");
        }

        /// <summary>
        /// The LoadConfig result is not checked, so a missing or unreadable file leaves appPath at
        /// DipusConfig's initial value.
        /// </summary>
        public static string GetAppdownloadUrl()
        {
            string filepath = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig dipusConfig = new DipusConfig();
            XmlUtil.LoadConfig(filepath, ref dipusConfig);
            return "Https://" + dipusConfig.appPath;
        }

        public static string GetCheckComponentUpdateUrl(AppInfo appInfo, Component comp)
        {
            string basePath = appInfo.compBasePath;
            string filepath = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig dipusConfig = new DipusConfig();
            XmlUtil.LoadConfig(filepath, ref dipusConfig);
            if (!string.IsNullOrEmpty(dipusConfig.compBasePath))
            {
                basePath = dipusConfig.compBasePath;
            }
            return string.Format("Https://{0}/{1}", basePath, comp.url);
        }

        /// <summary>
        /// dipus.xml can override the base path. Applet and main-app packages get the same token
        /// substitution, while any other package URL is used as is. For example,
        /// "pkg_%net%_%lang%.zip" with DotNet46 and LCID 1033 becomes "pkg_net46_en-US.zip", and
        /// %bits% becomes the registry bits suffix.
        /// </summary>
        public static string GetDownloadPackageUrl(string pkgBasePath, Package package)
        {
            string filepath = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig dipusConfig = new DipusConfig();
            XmlUtil.LoadConfig(filepath, ref dipusConfig);
            if (!string.IsNullOrEmpty(dipusConfig.pkgBasePath))
            {
                pkgBasePath = dipusConfig.pkgBasePath;
            }

            if (package.isAppletPackage)
            {
                return string.Format("Https://{0}/{1}", pkgBasePath, package.url.Replace("%net%", GetDotNetVersionName()).Replace("%lang%", ConvertLCID2LocaleName(RegeditUtil.GetQuavoTorInstalledUILangID())).Replace("%bits%", RegeditUtil.QuavoTorExtBits()));
            }
            else if (package.isQuavoTorPackage)
            {
               return string.Format("Https://{0}/{1}", pkgBasePath, package.url.Replace("%net%", GetDotNetVersionName()).Replace("%lang%", ConvertLCID2LocaleName(RegeditUtil.GetQuavoTorInstalledUILangID())).Replace("%bits%", RegeditUtil.QuavoTorExtBits()));
            }
            return string.Format("Https://{0}/{1}", pkgBasePath, package.url);
            
        }

        /// <summary>
        /// Returns false at the first of the seven library files missing from the install folder;
        /// true only when all are present.
        /// </summary>
        public static bool CheckAsposeLibsExist()
        {
            string[] aspLibsName = new[] { "aspose.cells.dll", "aspose.imaging.dll", "aspose.pdf.dll", "aspose.psd.dll", "aspose.slides.dll", "aspose.words.dll", "groupdocs.metadata.dll" };           
            foreach (string lib in aspLibsName)
            {
                if (!File.Exists(Path.Combine(RegeditUtil.GetInstallFolder(), lib)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// GetLocaleInfo returns zero on failure, which becomes an empty string. Here the name has
        /// the form "en-US"; the next two methods return just "en" and "US" for the same LCID.
        /// </summary>
        public static string ConvertLCID2LocaleName(int lcid)
        {
            StringBuilder ret = new StringBuilder(256);            
            if (NativeMethods.GetLocaleInfo(lcid, NativeMethods.LOCALE_SNAME, ret, ret.Capacity) == 0)
            {
                return string.Empty;
            }
            return ret.ToString();
        }

        public static string ConvertLCID2LanguageName(int lcid)
        {
            StringBuilder ret = new StringBuilder(256);
            if (NativeMethods.GetLocaleInfo(lcid, NativeMethods.LOCALE_SISO639LANGNAME, ret, ret.Capacity) == 0)
            {
                return string.Empty;
            }
            return ret.ToString();
        }

        public static string ConvertLCID2CountryName(int lcid)
        {
            StringBuilder ret = new StringBuilder(256);
            if (NativeMethods.GetLocaleInfo(lcid, NativeMethods.LOCALE_SISO3166CTRYNAME, ret, ret.Capacity) == 0)
            {
                return string.Empty;
            }
            return ret.ToString();
        }

        /// <summary>
        /// A process matches when its name contains the component name and its main-module path
        /// contains that name plus the bits suffix and ".exe", both lowercased. Because of the
        /// short-circuit, MainModule is read only for processes that pass the name test.
        /// </summary>
        public static bool FindRunningQuavoTorProcess()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (process.ProcessName.ToLower().Contains(GetComponentName().ToLower()) && 
                    process.MainModule.FileName.ToLower().Contains(GetComponentName().MakeExeFileNameWithBits().ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same two-part test, with the caller's exe name used for both the process name and the
        /// module path.
        /// </summary>
        public static bool FindRunningProcess(string exeName)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (process.ProcessName.ToLower().Contains(exeName.ToLower()) && 
                    process.MainModule.FileName.ToLower().Contains(exeName.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The result of TryShutdownQuavoTor is ignored; the process scan decides. Each pass shows
        /// a retry dialog and returns false as soon as that dialog returns false. Otherwise it
        /// scans again, so the loop ends only when no match remains or the dialog returns false.
        /// </summary>
        public static bool WaitRunningQuavoTorClose()
        {
            TryShutdownQuavoTor();
            while (FindRunningQuavoTorProcess())
            {
                if (!DisplayWarningMessage(QuavoTorHandle, Properties.Resources.WARNING_CLOSE_QUAVOTOR_TO_UPDATE, Properties.Resources.BUTTON_RETRY))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each Display method converts a system or resource icon into a WPF bitmap and passes it,
        /// with the owner handle and message, to FlatMessageBox.
        /// </summary>
        public static bool DisplayWarningMessage(IntPtr owner, string message)
        {
            var img = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Warning.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, img, Properties.Resources.IDENTIFYKEY_OK);
        }

        public static bool DisplayWarningMessage(IntPtr owner, string message, string buttonContent)
        {
            var img = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Warning.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, img, buttonContent);
        }

        public static bool DisplayInformationMessage(IntPtr owner, string message)
        {
            var img = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Information.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, img, Properties.Resources.IDENTIFYKEY_OK);
        }

        /// <summary>
        /// The only variant that calls the overload without a button label.
        /// </summary>
        public static bool DisplayConfirmationMessage(IntPtr owner, string message)
        {
            var img = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Question.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, img);
        }

        public static bool DisplayErrorMessage(IntPtr owner, string message)
        {
            var img = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Error.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, img, Properties.Resources.IDENTIFYKEY_OK);
        }

        public static bool DisplayAppletMessage(IntPtr owner, string message)
        {
            var img = Imaging.CreateBitmapSourceFromHIcon(Properties.Resources.QuavotorIco.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, img, Properties.Resources.IDENTIFYKEY_OK);
        }

        /// <summary>
        /// Returns the given path whether or not it had to be created, so the call can be used
        /// inline.
        /// </summary>
        public static string CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static bool DoQuavoTorLicense()
        {
            // first check the SLC and SBS
            byte[] encryptedSLC = RegeditUtil.GetSuiteSLC();
            byte[] encryptedSBS = RegeditUtil.GetSuiteSBS();
            // Both protected values must be present. CurrentUser-scope Unprotect works only for
            // the user account that protected them.
            if (encryptedSLC != null && encryptedSBS != null)
            {
                // The decoded UTF-16 text has embedded nulls removed. The SLC value must split on
                // dashes into exactly three numeric parts, year, month and day; Convert.ToInt32
                // throws on a non-numeric part.
                string[] strSLCs = Encoding.Unicode.GetString(ProtectedData.Unprotect(encryptedSLC, null, DataProtectionScope.CurrentUser)).Replace("\0", string.Empty).Split('-');
                string strSBS = Encoding.Unicode.GetString(ProtectedData.Unprotect(encryptedSBS, null, DataProtectionScope.CurrentUser)).Replace("\0", string.Empty);
                // An SBS value of "0" fails the check, just as a missing one does.
                if (strSLCs != null && strSLCs.Length == 3 && strSBS != null && strSBS != "0")
                {
                    DateTime now = DateTime.Now;
                    // Only a stamp equal to today's local date returns early; any other date falls
                    // through to the external check.
                    if (Convert.ToInt32(strSLCs[0]) == now.Year && 
                        Convert.ToInt32(strSLCs[1]) == now.Month && 
                        Convert.ToInt32(strSLCs[2]) == now.Day)
                    {
                        return true;
                    }
                }
            }

            // The fallback blocks until the installed executable finishes its /suitecheck run, and
            // exit code 1 counts as success.
            Process process = Process.Start(new ProcessStartInfo()
            {
                FileName = RegeditUtil.GetQuavoTorExecutePath(),
                Arguments = "/suitecheck"
            });
            process.WaitForExit();
            return (process.ExitCode == 1);
        }

        /// <summary>
        /// "#32770" is the standard dialog class. This finds the top-level dialog titled QuavoTor.
        /// </summary>
        private static IntPtr IsNagDlgShowing()
        {
            // Returns the handle instead of a bool, and zero when no such dialog exists.
            return NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, "#32770", "QuavoTor");
        }

        /// <summary>
        /// Tries the first window class, then the second; zero when neither exists.
        /// </summary>
        private static IntPtr IsQuavoTorLoaded()
        {
            IntPtr hwnd = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, "QuavoTorWClass", null);
            if (hwnd == IntPtr.Zero)
            {
                hwnd = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, "QuavoTor2WClass", null);
            }
            return hwnd;
        }

        /// <summary>
        /// Standard Win32 process access-right bits. GetQuavoTorProcessPath ORs five of them, while
        /// TryShutdownHwnd asks for full access to wait on the process.
        /// </summary>
        private static uint PROCESS_CREATE_THREAD = 0x0002;
        private static uint PROCESS_QUERY_INFORMATION = 0x0400;
        private static uint PROCESS_VM_OPERATION = 0x0008;
        private static uint PROCESS_VM_READ = 0x0010;
        private static uint PROCESS_VM_WRITE = 0x0020;
        private static uint PROCESS_ALL_ACCESS = 0x001FFFFF;

        /// <summary>
        /// Used with SendMessageTimeout so that a hung window blocks the caller for at most the
        /// given timeout.
        /// </summary>
        private static uint WM_CLOSE = 0x0010;
        private static uint SMTO_BLOCK = 0x0001;

        /// <summary>
        /// The access right SetEvent requires on an opened event handle.
        /// </summary>
        private static uint EVENT_MODIFY_STATE = 0x0002;

        /// <summary>
        /// Exact, case-insensitive name match; ProcessName has no ".exe" extension, so callers pass
        /// bare names.
        /// </summary>
        private static List<Process> ListProcesses(string processName)
        {
            Process[] processes = Process.GetProcesses();
            List<Process> resultProcs = new List<Process>();            
            foreach (Process proc in processes)
            {
                if (proc.ProcessName.ToLower() == processName.ToLower())
                {
                    resultProcs.Add(proc);
                }
            }
            return resultProcs;
        }

        /// <summary>
        /// Gets the window's owning process ID, then reads the path of that process's main
        /// executable (a null module handle). The buffer is 260 characters. Returns empty when
        /// OpenProcess fails.
        /// </summary>
        private static string GetQuavoTorProcessPath(IntPtr hwnd)
        {
            uint procID;
            NativeMethods.GetWindowThreadProcessId(hwnd, out procID);
            IntPtr hprocess = NativeMethods.OpenProcess(PROCESS_CREATE_THREAD | PROCESS_QUERY_INFORMATION | PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE,
                                       false, (int)procID);
            if (hprocess != IntPtr.Zero)
            {
                StringBuilder builder = new StringBuilder(260);
                NativeMethods.GetModuleFileNameEx(hprocess, IntPtr.Zero, builder, 260);
                return builder.ToString();
            }
            return string.Empty;
        }

        public static bool TryShutdownQuavoTor()
        {
            // first broadcast the shut down event message
            BroadcastSetupEvent();

            // the nag dialog
            HashSet<IntPtr> tribes = new HashSet<IntPtr>();
            // Closes at most three distinct nag dialogs. If the same handle appears again, closing
            // it failed, and the loop stops instead of spinning.
            while (IsNagDlgShowing() != IntPtr.Zero && tribes.Count < 3)
            {
                IntPtr handle = IsNagDlgShowing();
                if (tribes.Contains(handle))
                {
                    break;
                }
                TryShutdownHwnd(handle);
                tribes.Add(handle);
            }

            MainWindowFinder quavoTorFinder = new MainWindowFinder();
            var wins1 = quavoTorFinder.FindMainWindow("QuavoTorWClass", null);
            var wins2 = quavoTorFinder.FindMainWindow("QuavoTor2WClass", null);
            // Both FindMainWindow calls return the same accumulating hwndList from one finder, so
            // wins2 holds windows of both classes and this loop closes all of them.
            foreach (var hwnd in wins2)
            {
                TryShutdownHwnd(hwnd);
            }
            // If a main window of either class is still present, this returns false without
            // checking the helper processes.
            if (IsQuavoTorLoaded() != IntPtr.Zero)
            {
                return false;
            }

            // Waits one second so closing helpers have time to exit. Then any running process with
            // one of the five listed names returns false.
            System.Threading.Thread.Sleep(1000);
            if (ListProcesses("sbkup64").Count > 0 || 
                ListProcesses("DupFF64").Count > 0 || 
                ListProcesses("ImgUtil64").Count > 0 || 
                ListProcesses("SafeShare64").Count > 0 || 
                ListProcesses("PdfUtil64").Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// If the window has an active popup, that popup gets WM_CLOSE first, followed by a
        /// one-second pause. The main window is then closed only if it had no popup, or the popup
        /// is gone or hidden. A popup that is still visible leaves the main window untouched.
        /// IsWindowVisible also returns false for a destroyed handle.
        /// </summary>
        private static void TryShutdownHwnd(IntPtr hwnd)
        {
            if (hwnd != IntPtr.Zero)
            {
                IntPtr popup = NativeMethods.GetLastActivePopup(hwnd);
                if (popup != hwnd)
                {
                    NativeMethods.SendMessageTimeout(popup, (int)WM_CLOSE, IntPtr.Zero, IntPtr.Zero, (int)SMTO_BLOCK, 500, IntPtr.Zero);
                    System.Threading.Thread.Sleep(1000);
                }

                IntPtr popupAfterClose = NativeMethods.GetLastActivePopup(hwnd);
                if (hwnd == popup || hwnd == popupAfterClose || !NativeMethods.IsWindowVisible(popupAfterClose))
                {
                    uint procID;
                    NativeMethods.GetWindowThreadProcessId(hwnd, out procID);
                    IntPtr hprocess = NativeMethods.OpenProcess(PROCESS_ALL_ACCESS, false, (int)procID);
                    NativeMethods.SendMessageTimeout(hwnd, (int)WM_CLOSE, IntPtr.Zero, IntPtr.Zero, (int)SMTO_BLOCK, 500, IntPtr.Zero);
                    // Returns when the process exits or after 1000 ms, whichever comes first.
                    NativeMethods.WaitForSingleObject(hprocess, 1000);
                }
            }
        }

        private static void BroadcastSetupEvent()
        {
            // Opens an existing event in the session-local namespace and does nothing if no
            // process has created it; setting it signals whoever waits on that name.
            IntPtr hEvent = NativeMethods.OpenEvent(EVENT_MODIFY_STATE, false, "Local\\QuavoTorSetupEvent");
            if (hEvent != IntPtr.Zero)
            {
                NativeMethods.SetEvent(hEvent);
            }
        }
    }
}
