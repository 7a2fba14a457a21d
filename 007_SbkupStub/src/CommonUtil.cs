/*
 * Holds process-wide state for the stub (the current app and component, the parent window handle
 * and two stub-download flags) together with helpers the other classes call. URL builders read
 * dipus.xml from the install folder and let its base paths override the ones passed in. Locale
 * helpers turn an LCID into names through the Win32 GetLocaleInfo call, and process helpers find
 * or kill component processes by name and module path. PreProcessCmdline must run before
 * RunStubAdmin, since it sets the flag that chooses the relaunch mode.
 * ProcesscommandLineFromQuavoTor sets the handle later used as owner for error dialogs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SbkupStub.Properties;
using SbkupStub.WPFUI;

namespace SbkupStub
{

    public static class CommonUtil
    {
        public static AppID CurrentApp = AppID.QuavoTor;
        public static ComponentID CurrentComponent = ComponentID.Sbkup;
        
        public static string StubUpdateExeName = "StubUpdate";
        
        /// <summary>
        /// Zero means no parent window. ProcesscommandLineFromQuavoTor sets it from /parentid, and
        /// error dialogs and the progress window use it as owner.
        /// </summary>
        public static IntPtr QuavoTorHandle = IntPtr.Zero;

        /// <summary>
        /// Set by PreProcessCmdline from the /stubdownload and /restartstubdownload switches;
        /// RunStubAdmin reads RestartStubDownload.
        /// </summary>
        public static bool StubDownload = false;
        public static bool RestartStubDownload = false;

        public static DotNetVer CurrentDotNetVer = DotNetVer.DotNet46;

        // Locale infomation
        public static int LOCALE_SNAME = 0x5C;
        public static int LOCALE_SISO639LANGNAME = 0x59;
        public static int LOCALE_SISO3166CTRYNAME = 0x5A;
        
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetLocaleInfo(int LCID, int LCType, StringBuilder buffer, int buflen);

        /// <summary>
        /// Returns the parent entry of dipus.xml, or an empty string when the file does not load.
        /// </summary>
        public static string GetAppName()
        {
            string configFilepath = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            if (XmlUtil.LoadConfig(configFilepath, ref config))
            {
                return config.parent;
            }

            return String.Empty;
        }


        /// <summary>
        /// Returns an empty string for any component outside the three known ones, so file names
        /// built from it reduce to the suffix alone.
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
                default:
                    return string.Empty;
            }
        }

         /// <summary>
         /// Maps the DotNetVer setting to the token substituted for %net% in package URLs.
         /// </summary>
         public static string GetDotNetVersionName()
        {
            switch (CurrentDotNetVer)
            {
                case DotNetVer.DotNet35:
                    return "net35";
                case DotNetVer.DotNet46:
                    return "net46";
                case DotNetVer.DotNet461:
                    return "net461";
                default:
                    return string.Empty;
            }
        }
        
        
        /// <summary>
        /// Case-insensitive match against the three component names that GetComponentName can
        /// return.
        /// </summary>
        public static bool CheckAppletName(string name)
        {
            return name.ToLower().Equals("pdfutil") ||
                   name.ToLower(CultureInfo.InvariantCulture).Equals("imgutil") ||
                   name.ToLower().Equals("sbkup");
        }

        /// <summary>
        /// Unlike GetAppName, this method and the two below ignore the load result, so a config
        /// that fails to load leaves the fields of a new DipusConfig in the URL.
        /// </summary>
        public static string GetAppdownloadUrl()
        {
            string configFilepath = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            XmlUtil.LoadConfig(configFilepath, ref config);
            return "Https://"+ config.appPath;
        }

        public static string GetCheckComponentUpdateUrl(AppInfo appInfo, Component comp)
        {
            
            string basePath = appInfo.compBasePath;
            
            string configFilepath = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            XmlUtil.LoadConfig(configFilepath, ref config);

            if (!string.IsNullOrEmpty(config.compBasePath))
                basePath = config.compBasePath;
            
            return string.Format("Https://{0}/{1}", basePath, comp.url);
        }
        
        
        public static string GetDownloadPackageUrl(string pkgBasePath,Package package)
        {
            
            string configFilepath = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            XmlUtil.LoadConfig(configFilepath, ref config);

            if (!string.IsNullOrEmpty(config.pkgBasePath))
                pkgBasePath = config.pkgBasePath;

            // Applet package URLs carry %net%, %lang% and %bits% placeholders; with the default
            // DotNet46 setting, pkg/%net%.zip becomes pkg/net46.zip.
            if (package.isAppletPackage)
            {
                // The language part is the locale name of the installed UI LCID when one is
                // recorded, otherwise the fixed AllLangs folder.
                if (RegeditUtil.HasDefaultUILangId())
                    return string.Format("Https://{0}/{1}", pkgBasePath, package.url.Replace("%net%", GetDotNetVersionName()).Replace("%lang%", ConvertLCID2LocaleName(RegeditUtil.GetQuavoTorInstalledUILangID())).Replace("%bits%", RegeditUtil.QuavoTorExtBits()));
                
                return string.Format("Https://{0}/{1}", pkgBasePath, package.url.Replace("%net%", GetDotNetVersionName()).Replace("%lang%", "AllLangs").Replace("%bits%", RegeditUtil.QuavoTorExtBits()));
            }
           
            return string.Format("Https://{0}/{1}", pkgBasePath, package.url); 
            
        }      

        /// <summary>
        /// True only when each of the seven listed DLLs is in the install folder; the first missing
        /// one returns false.
        /// </summary>
        public static bool CheckAsposeLibsExist()
        {
            var libs = new[]
            {
                "aspose.cells.dll",
                "aspose.imaging.dll",
                "aspose.pdf.dll",
                "aspose.psd.dll",
                "aspose.slides.dll",
                "aspose.words.dll",
                "groupdocs.metadata.dll"
            };

            foreach (var lib in libs)
            {
                if (!File.Exists(Path.Combine(RegeditUtil.GetInstallFolder(), lib)))
                    return false;
            }
            
            return true;
        }
        
         /// <summary>
         /// GetLocaleInfo returns the number of characters written, or zero on failure, which maps
         /// to an empty string. The two functions below follow the same pattern with other LCType
         /// values.
         /// </summary>
         public static string ConvertLCID2LocaleName(int lcid)
        {
            var sb = new StringBuilder(256); // 256 = LOCALE_NAME_MAX_LENGTH
            int cLen = GetLocaleInfo(lcid, LOCALE_SNAME, sb, sb.Capacity);
            if (cLen == 0)
                return string.Empty;

            return sb.ToString();
        }
         
         public static string ConvertLCID2LanguageName(int lcid)
         {
             var sb = new StringBuilder(256);
             int cLen = GetLocaleInfo(lcid, LOCALE_SISO639LANGNAME, sb, sb.Capacity);
             if (cLen == 0)
                 return string.Empty;
 
             return sb.ToString();
         }
         
         public static string ConvertLCID2CountryName(int lcid)
         {
             var sb = new StringBuilder(256);
             int cLen = GetLocaleInfo(lcid, LOCALE_SISO3166CTRYNAME, sb, sb.Capacity);
             if (cLen == 0)
                 return string.Empty;
 
             return sb.ToString();
         }
         
         
         /// <summary>
         /// The /clean path is read from the matching argument, and the 6
         /// skipped characters are the switch itself; surrounding quotes and colons are trimmed.
         /// Deletion failures are ignored.
         /// </summary>
         public static void PreProcessCmdline(string []args)
        {
            int index;
            int length = args.Length;
                
            if(length == 0) return;

            foreach (var arg in args)
            {
                // Each argument is tested for /clean first, so one holding both /clean and another
                // switch only triggers the delete. For example, /clean:"C:\tmp\x" leaves
                // :"C:\tmp\x" after the skip and C:\tmp\x after trimming.
                if (arg.ToLower().Contains("/clean"))
                {
                    index = arg.ToLower().IndexOf("/clean");
                    var clearPath = arg.Substring(index+6).Trim('\"', ':');
                    
                    try
                    {
                        if(Directory.Exists(clearPath))
                            Directory.Delete(clearPath, true);
                    }
                    catch 
                    {
                    }
                }
                else if(arg.ToLower().Contains("/stubdownload"))
                {
                    StubDownload = true;
                }
                else if(arg.ToLower().Contains("/restartstubdownload"))
                {
                    RestartStubDownload = true;
                }
            }
        }


        public static void KillAllComponentProcess()
        {
            // A process is killed only when its name contains the component name and its main
            // module path contains the bitness-suffixed .bin name. FindComponentProcess below uses
            // the .exe name instead.
            foreach (var process in Process.GetProcesses())
            {
                if (process.ProcessName.ToLower().Contains(GetComponentName().ToLower()) && 
                    process.MainModule.FileName.ToLower().Contains(FileUtil.MakeBinFileNameWithBits(GetComponentName()).ToLower()))
                {
                    process.Kill();
                } 
            }
        }

        public static bool FindComponentProcess()
        {
            foreach (var process in Process.GetProcesses())
            {
                if (process.ProcessName.ToLower().Contains(GetComponentName().ToLower()) && process.MainModule.FileName.ToLower().Contains(FileUtil.MakeExeFileNameWithBits(GetComponentName()).ToLower()))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Each Display helper turns a Win32 icon handle into a WPF ImageSource for FlatMessageBox
        /// and returns its result. Only the confirmation variant leaves out the OK button text and
        /// trailing arguments.
        /// </summary>
        public static bool DisplayWarningMessage(IntPtr owner, string message)
        {
            ImageSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                SystemIcons.Warning.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return FlatMessageBox.ShowDialog(owner, message, iconSource, Resources.IDENTIFYKEY_OK, null, false);
        }

        public static bool DisplayInformationMessage(IntPtr owner, string message)
        {
            ImageSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                SystemIcons.Information.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, iconSource, Resources.IDENTIFYKEY_OK, null, false);
        }

        public static bool DisplayConfirmationMessage(IntPtr owner, string message)
        {
            ImageSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                SystemIcons.Question.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            return FlatMessageBox.ShowDialog(owner, message, iconSource);
        }

        public static bool DisplayErrorMessage(IntPtr owner, string message)
        {
            ImageSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                SystemIcons.Error.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return FlatMessageBox.ShowDialog(owner, message, iconSource, Resources.IDENTIFYKEY_OK, null, false);
        }

        public static bool DisplayAppletMessage(IntPtr owner, string message)
        {
            ImageSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                Resources.SBkup.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return FlatMessageBox.ShowDialog(owner, message, iconSource, Resources.IDENTIFYKEY_OK, null, false);
        }

        /// <summary>
        /// Same as the overload above, but passes a separate header to the box.
        /// </summary>
        public static bool DisplayAppletMessage(IntPtr owner, string header, string message)
        {
            ImageSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                Resources.SBkup.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return FlatMessageBox.ShowDialog(owner, header, message, iconSource, Resources.IDENTIFYKEY_OK, null, false);
        }
        
        /// <summary>
        /// Scans for /parentid case-insensitively and parses the following argument as a window
        /// handle. A non-numeric value is skipped, a later valid one overwrites an earlier one, and
        /// the index step keeps the value from being rescanned as a switch.
        /// </summary>
        public static void ProcesscommandLineFromQuavoTor(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (String.Compare(args[i], "/parentid", true) == 0 && (i + 1) < args.Length)
                {
                    i++;
                    long parentID = 0;
                    if (long.TryParse(args[i], out parentID))
                        QuavoTorHandle = new IntPtr(parentID);
                }
            }

            // With a parent handle known, that window is disabled so it stops taking mouse and
            // keyboard input.
            if (QuavoTorHandle != IntPtr.Zero)
            {
                NativeMethods.EnableWindow(QuavoTorHandle, false);
            }
        }

         /// <summary>
         /// Starts the updater in the install folder with /update and does not wait for it; a
         /// launch failure is shown as an error owned by the parent window.
         /// </summary>
         public static void UpdateWholeQuavoTor()
        {

            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(RegeditUtil.GetInstallFolder(), "WzUpdater.exe"),
                Arguments = "/update"
            };

            try
            {
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                CommonUtil.DisplayErrorMessage(QuavoTorHandle, ex.Message);
            }
        }

        /// <summary>
        /// Relaunches the component .exe in one of two modes. A first call adds
        /// /restartstubdownload to the current command line. A process started with that switch
        /// instead launches itself elevated, with the command line cut by FilterUnusedArguments
        /// plus /stubdownload. Returns false after showing an error when Start throws, which with
        /// runas includes declining the elevation prompt.
        /// </summary>
        public static bool RunStubAdmin(string []args)
        {
            string stubDownloadPath = Path.Combine(RegeditUtil.GetInstallFolder(), FileUtil.MakeExeFileNameWithBits(GetComponentName()));

            // this will be set when from normal process, this time /restart is wrong 
            var startInfo = new ProcessStartInfo
            {
                FileName = stubDownloadPath,
                Arguments = NativeMethods.GetArgv() + " /restartstubdownload"  
            };

            // this will be set restart in runas StubUpDate.exe
            if (RestartStubDownload)
            {
                startInfo = new ProcessStartInfo
                {
                    FileName = stubDownloadPath,
                    Verb = "runas",
                    Arguments =  CmdlineUtil.FilterUnusedArguments(NativeMethods.GetArgv(), false) + " /stubdownload"
                };
            }
            
             
            try
            {
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                CommonUtil.DisplayErrorMessage(QuavoTorHandle, ex.Message);
                return false;
            }

            return true;
        }
    
    }
}
