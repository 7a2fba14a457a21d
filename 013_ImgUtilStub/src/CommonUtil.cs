/*
 * Static helpers shared by the stub: its fixed identity (app, component and .NET target), URLs
 * built from the install folder's dipus.xml, process lookup and killing, Win32 locale names,
 * command-line preprocessing, message boxes and a handshake with the calling window.
 * ProcesscommandLineFromQuavoTor stores the caller's window handle from an -h: argument and
 * disables that window. CloseNamedPipeForApplet signals the caller through a named pipe and event,
 * then re-enables the window. PreProcessCmdline sets the download flags that RunStubAdmin reads to
 * choose between a plain and an elevated relaunch.
 */
using SbkupStub.Properties;
using SbkupStub.WPFUI;

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;

namespace ImgUtilStub
{
    public static class CommonUtil
    {
        public static AppID CurrentApp = AppID.QuavoTor;
        /// <summary>
        /// Drives GetComponentName and therefore the exe and bin names, process matching and the
        /// -componentName option.
        /// </summary>
        public static ComponentID CurrentComponent = ComponentID.ImgUtil;

        /// <summary>
        /// A bare name with no folder or extension, used by CmdlineUtil as the updater's file name.
        /// </summary>
        public static string StubUpdateExeName = "StubUpdate";

        /// <summary>
        /// Zero until an -h: argument is parsed. When nonzero, it is disabled and re-enabled and
        /// used as the owner of error messages.
        /// </summary>
        public static IntPtr QuavoTorHandle = IntPtr.Zero;

        /// <summary>
        /// Both set only by PreProcessCmdline; RunStubAdmin reads RestartStubDownload to choose the
        /// elevated relaunch.
        /// </summary>
        public static bool StubDownload = false;
        public static bool RestartStubDownload = false;

        /// <summary>
        /// Exact-match switches that make CloseNamedPipeForApplet signal the caller.
        /// </summary>
        private static string QuavoTorFilePane = "-cfp";
        private static string QuavoTorZipPane = "-czp";
        /// <summary>
        /// {0} in both formats is filled with the same id taken after /processid.
        /// </summary>
        private static string Open_ImgUtil_From_QuavoTor_PIPE_NAME = "openimgutilfromwinzip_pipe_{0}";
        private static string Open_ImgUtil_From_QuavoTor_EVENT_NAME = "openimgutilfromwinzip_event_{0}";


        /// <summary>
        /// Returns the parent value from dipus.xml in the install folder, or empty when loading
        /// fails.
        /// </summary>
        public static string GetAppName()
        {
            string fileName = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            if (XmlUtil.LoadConfig(fileName, ref config))
            {
                return config.parent;
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the enum member's name, for example ImgUtil gives "ImgUtil". Any other value
        /// gives empty, and the file names built from it then lack a stem.
        /// </summary>
        public static string GetComponentName()
        {
            switch (CurrentComponent)
            {
                case ComponentID.PdfUtil:
                    return nameof(ComponentID.PdfUtil);
                case ComponentID.ImgUtil:
                    return nameof(ComponentID.ImgUtil);
                case ComponentID.Sbkup:
                    return nameof(ComponentID.Sbkup);
            }
            return String.Empty;
        }

        public static DotNetVer CurrentDotNetVer = DotNetVer.DotNet46;

        /// <summary>
        /// The result replaces %net% in applet package URLs.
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
            }

            return String.Empty;
        }

        /// <summary>
        /// Matches the three component names case-insensitively, using invariant culture for the
        /// middle test and the current culture for the others; a null name throws.
        /// </summary>
        public static bool CheckAppletName(string name)
        {
            return ((name.ToLower().Equals(nameof(ComponentID.PdfUtil).ToLower())) ||
                    (name.ToLower(CultureInfo.InvariantCulture).Equals(nameof(ComponentID.ImgUtil).ToLower(CultureInfo.InvariantCulture))) ||
                    (name.ToLower().Equals(nameof(ComponentID.Sbkup).ToLower())));
        }

        public static string GetAppdownloadUrl()
        {
            string fileName = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            // The load result is not checked, so the URL is built from whatever appPath holds
            // afterwards.
            XmlUtil.LoadConfig(fileName, ref config);

            return "Https://" + config.appPath;
        }

        public static string GetCheckComponentUpdateUrl(AppInfo appInfo, Component comp)
        {
            string compBasePath = appInfo.compBasePath;

            string fileName = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            XmlUtil.LoadConfig(fileName, ref config);
            if (!String.IsNullOrEmpty(config.compBasePath))
            {
                compBasePath = config.compBasePath;
            }

            return string.Format("Https://{0}/{1}", compBasePath, comp.url);
        }

        public static string GetDownloadPackageUrl(string pkgBasePath, Package package)
        {
            string fileName = Path.Combine(RegeditUtil.GetInstallFolder(), "dipus.xml");
            DipusConfig config = new DipusConfig();
            XmlUtil.LoadConfig(fileName,ref config);
            // A non-empty pkgBasePath from dipus.xml wins over the argument.
            if (!String.IsNullOrEmpty(config.pkgBasePath))
            {
                pkgBasePath = config.pkgBasePath;
            }

            // Applet package URLs are templates with %net%, %lang% and %bits% filled in. %lang% is
            // the installed UI language's locale name, or "AllLangs" when no default UI language
            // id is registered. A failed LCID conversion leaves that segment empty.
            if (package.isAppletPackage)
            {       
                if (RegeditUtil.HasDefaultUILangId())
                {
                    return string.Format(@"Https://{0}/{1}", pkgBasePath, package.url.Replace("%net%", GetDotNetVersionName())
                                                                                        .Replace("%lang%", ConvertLCID2LocaleName(RegeditUtil.GetQuavoTorInstalledUILangID()))
                                                                                        .Replace("%bits%", RegeditUtil.QuavoTorExtBits()));
                }
                else
                {
                    return string.Format(@"Https://{0}/{1}", pkgBasePath, package.url.Replace("%net%", GetDotNetVersionName())
                                                                                        .Replace("%lang%", "AllLangs")
                                                                                        .Replace("%bits%", RegeditUtil.QuavoTorExtBits()));
                }
            }
            else
            {
                return string.Format(@"Https://{0}/{1}", pkgBasePath, package.url);
            }
        }

        /// <summary>
        /// Returns false at the first of the seven DLLs missing from the install folder, and true
        /// only when all are present.
        /// </summary>
        public static bool CheckAsposeLibsExist()
        {
            string[] requiredDlls = new string[]{"aspose.cells.dll",
                                                 "aspose.imaging.dll",
                                                 "aspose.pdf.dll",
                                                 "aspose.psd.dll",
                                                 "aspose.slides.dll",
                                                 "aspose.words.dll",
                                                 "groupdocs.metadata.dll"};

            foreach (string filename in requiredDlls)
            {
                if (File.Exists(Path.Combine(RegeditUtil.GetInstallFolder(), filename)) != true)
                {
                    return false;
                }
            }

            return true;
        }


        #region CONVERT LCID METHODS
        /// <summary>
        /// Win32 call that writes the requested locale string into the buffer and returns the
        /// number of characters written, or 0 on failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetLocaleInfo(int LCID, int LCType, StringBuilder buffer, int buflen);


        /// <summary>
        /// LCType selectors: the full locale name, the ISO 639 language code and the ISO 3166
        /// country code.
        /// </summary>
        public static int LOCALE_SNAME = 0x5C;
        public static int LOCALE_SISO639LANGNAME = 0x59;
        public static int LOCALE_SISO3166CTRYNAME = 0x5A;

        /// <summary>
        /// For example, LCID 1033 gives "en-US"; an unknown LCID gives empty.
        /// </summary>
        public static string ConvertLCID2LocaleName(int lcid)
        {
            StringBuilder sb = new StringBuilder(256);
            if (GetLocaleInfo(lcid, LOCALE_SNAME, sb, sb.Capacity) == 0)
            {
                return string.Empty;
            }
            return sb.ToString();
        }

        /// <summary>
        /// For example, LCID 1033 gives "en".
        /// </summary>
        public static string ConvertLCID2LanguageName(int lcid)
        {
            StringBuilder sb = new StringBuilder(256);
            if (GetLocaleInfo(lcid, LOCALE_SISO639LANGNAME, sb, sb.Capacity) == 0)
            {
                return string.Empty;
            }
            return sb.ToString();
        }

        /// <summary>
        /// For example, LCID 1033 gives "US".
        /// </summary>
        public static string ConvertLCID2CountryName(int lcid)
        {
            StringBuilder sb = new StringBuilder(256);
            if (GetLocaleInfo(lcid, LOCALE_SISO3166CTRYNAME, sb, sb.Capacity) == 0)
            {
                return string.Empty;
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Each argument triggers at most one action, because the tests are chained with else-if.
        /// /clean recursively deletes the folder that follows it, ignoring errors.
        /// </summary>
        public static void PreProcessCmdline(string[] args)
        {
            int argsNumber = args.Length;
            if (argsNumber == 0)
            {
                return;
            }
            foreach (string arg in args)
            {
                if (arg.ToLower().Contains("/clean"))
                {
                    int index = arg.ToLower().IndexOf("/clean");
                    // Skips the six characters of "/clean", then trims quotes and colons from both
                    // ends; for example "/clean:C:\tmp\x" gives "C:\tmp\x".
                    string dirPath = arg.Substring(index + 6).Trim('"', ':');

                    try
                    {
                        if (Directory.Exists(dirPath))
                        {
                            Directory.Delete(dirPath, true);
                        }
                    }
                    catch
                    {
                        // ignore error
                    }
                }
                else if (arg.ToLower().Contains("/stubdownload"))
                {
                    StubDownload = true;
                }
                else if (arg.ToLower().Contains("/restartstubdownload"))
                {
                    RestartStubDownload = true;
                }
            }
        }

        /// <summary>
        /// Kills every process whose name contains the component name and whose main module path
        /// contains the name plus bits plus ".bin". MainModule is read only for processes whose
        /// name matched, and any exception it raises reaches the caller.
        /// </summary>
        public static void KillAllComponentProcess()
        {
            Process[] processes = Process.GetProcesses();
            foreach (var proc in processes)
            {
                if (proc.ProcessName.ToLower().Contains(GetComponentName().ToLower()) &&
                    proc.MainModule.FileName.ToLower().Contains(FileUtil.MakeBinFileNameWithBits(GetComponentName()).ToLower()))
                {
                    proc.Kill();
                }
            }
        }


        /// <summary>
        /// Uses the same test as KillAllComponentProcess but with the .exe name, and returns true
        /// at the first match.
        /// </summary>
        public static bool FindComponentProcess()
        {
            Process[] processes = Process.GetProcesses();
            foreach (var proc in processes)
            {
                if (proc.ProcessName.ToLower().Contains(GetComponentName().ToLower()) &&
                    proc.MainModule.FileName.ToLower().Contains(FileUtil.MakeExeFileNameWithBits(GetComponentName()).ToLower()))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Each Display helper turns an icon handle into a WPF image and returns what
        /// FlatMessageBox.ShowDialog returns. Confirmation is the one helper that omits the OK
        /// label.
        /// </summary>
        public static bool DisplayWarningMessage(IntPtr owner, string message)
        {
            System.Windows.Media.ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                                               System.Drawing.SystemIcons.Warning.Handle, System.Windows.Int32Rect.Empty,
                                                               System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                                                           );

            return FlatMessageBox.ShowDialog(owner, message, imageSource, Resources.IDENTIFYKEY_OK);
        }

        public static bool DisplayInformationMessage(IntPtr owner, string message)
        {
            System.Windows.Media.ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                                                System.Drawing.SystemIcons.Information.Handle, System.Windows.Int32Rect.Empty,
                                                                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                                                            );

            return FlatMessageBox.ShowDialog(owner, message, imageSource, Resources.IDENTIFYKEY_OK);
        }

        public static bool DisplayConfirmationMessage(IntPtr owner, string message)
        {
            System.Windows.Media.ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                                                System.Drawing.SystemIcons.Question.Handle, System.Windows.Int32Rect.Empty,
                                                                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                                                            );

            return FlatMessageBox.ShowDialog(owner, message, imageSource);
        }


        public static bool DisplayErrorMessage(IntPtr owner, string message)
        {
            System.Windows.Media.ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                                               System.Drawing.SystemIcons.Error.Handle, System.Windows.Int32Rect.Empty,
                                                               System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                                                           );
            return FlatMessageBox.ShowDialog(owner, message, imageSource, Resources.IDENTIFYKEY_OK);
        }

        public static bool DisplayAppletMessage(IntPtr owner, string message)
        {
            System.Windows.Media.ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                                               Properties.Resources.ImgUtil.Handle, System.Windows.Int32Rect.Empty,
                                                               System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                                                           );

            return FlatMessageBox.ShowDialog(owner, message, imageSource, Resources.IDENTIFYKEY_OK);
        }

        public static bool DisplayAppletMessage(IntPtr owner, string header, string message)
        {
            System.Windows.Media.ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                                                               Properties.Resources.ImgUtil.Handle, System.Windows.Int32Rect.Empty,
                                                               System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                                                           );

            return FlatMessageBox.ShowDialog(owner, header, message, imageSource, Resources.IDENTIFYKEY_OK);
        }

        /// <summary>
        /// Takes the first "-h:" argument as a decimal window handle, for example "-h:1234". A
        /// non-numeric value makes long.Parse throw.
        /// </summary>
        public static void ProcesscommandLineFromQuavoTor(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.StartsWith("-h:"))
                {
                    string phwnd = arg.Substring("-h:".Length);

                    QuavoTorHandle = new IntPtr(long.Parse(phwnd));

                    break;
                }
            }

            if (QuavoTorHandle != IntPtr.Zero)
            {
                NativeMethods.EnableWindow(QuavoTorHandle, false);
            }
        }


        /// <summary>
        /// A dash argument sets a pane flag only on an exact -cfp or -czp. "/processid" makes the
        /// next non-dash argument the id, because dash arguments are handled first. For example,
        /// {"-cfp", "/processid", "88"} sets the file-pane flag and fills both name formats with
        /// 88.
        /// </summary>
        public static void CloseNamedPipeForApplet(string[] args)
        {
            bool findProcId = false;
            string processId = String.Empty;
            bool isFilePane = false;
            bool isZipPane = false;

            foreach (string arg in args)
            {
                if (arg.StartsWith("-"))
                {
                    if (arg == QuavoTorFilePane)
                    {
                        isFilePane = true;
                    }
                    else if (arg == QuavoTorZipPane)
                    {
                        isZipPane = true;
                    }
                    continue;
                }

                if (arg == "/processid")
                {
                    findProcId = true;
                    continue;
                }
                if (findProcId)
                {
                    processId = arg;
                    findProcId = false;
                    continue;
                }
            }

            int pipeOutBufferSize = 4096, pipeInBufferSize = 0x0010000;
            if (isFilePane | isZipPane)
            {
                // close named pipe
                string pipeName = string.Format(Open_ImgUtil_From_QuavoTor_PIPE_NAME, processId);
                try
                {
                    // A single-instance server waits asynchronously, and when a client connects,
                    // WaitForConnectionCallback drops and closes it. Errors while creating it,
                    // such as the name already being in use, are ignored.
                    NamedPipeServerStream pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut,
                                                                               1, PipeTransmissionMode.Byte,
                                                                               PipeOptions.WriteThrough | PipeOptions.Asynchronous,
                                                                               pipeOutBufferSize, pipeInBufferSize);
                    pipe.BeginWaitForConnection(WaitForConnectionCallback, pipe);
                }
                catch
                {
                    // nothing
                }

                // close event
                string eventName = string.Format(Open_ImgUtil_From_QuavoTor_EVENT_NAME, processId);
                const uint EVENT_MODIFY_STATE = 0x0002;
                // Opens only an existing event, with set rights alone; if none exists the handle
                // is zero and nothing is signalled.
                IntPtr evnet = NativeMethods.OpenEvent(EVENT_MODIFY_STATE, false, eventName);
                if (evnet != IntPtr.Zero)
                {
                    NativeMethods.SetEvent(evnet);
                }
            }

            // Re-enables the window disabled in ProcesscommandLineFromQuavoTor, whatever the pane
            // flags were.
            if (QuavoTorHandle != IntPtr.Zero)
            {
                NativeMethods.EnableWindow(QuavoTorHandle, true);
            }
        }

        /// <summary>
        /// Starts the updater in the install folder with /update and does not wait; a start failure
        /// is shown as an error owned by the caller's window.
        /// </summary>
        public static void UpdateWholeQuavoTor()
        {
            ProcessStartInfo info = new ProcessStartInfo()
            {
                FileName = Path.Combine(RegeditUtil.GetInstallFolder(), "WzUpdater.exe"),
                Arguments = "/update"
            };
            try
            {
                Process.Start(info);
            }
            catch (Exception e)
            {
                DisplayErrorMessage(QuavoTorHandle, e.Message);
            }
        }

        /// <summary>
        /// The first run relaunches this exe unelevated with the full command line plus
        /// /restartstubdownload. PreProcessCmdline in that child sets RestartStubDownload, so its
        /// own call relaunches through runas with the switches stripped and /stubdownload appended.
        /// Returns false only when the start throws, for example when elevation is declined.
        /// </summary>
        public static bool RunStubAdmin(string[] args)
        {
            string pathToRun = Path.Combine(RegeditUtil.GetInstallFolder(), (CommonUtil.GetComponentName().MakeExeFileNameWithBits()));
            ProcessStartInfo info = new ProcessStartInfo()
            {
                FileName = pathToRun,
                Arguments = NativeMethods.GetArgv() + " /restartstubdownload"
            };

            if (RestartStubDownload)
            {
                info = new ProcessStartInfo()
                {
                    FileName = pathToRun,
                    Verb = "runas",
                    Arguments = CmdlineUtil.FilterUnusedArguments(NativeMethods.GetArgv(), false) + " /stubdownload"
                };
            }

            try
            {
                Process.Start(info);
            }
            catch (Exception e)
            {
                DisplayErrorMessage(QuavoTorHandle, e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs once a client connects; ending the wait completes the handshake before the pipe is
        /// dropped and closed.
        /// </summary>
        private static void WaitForConnectionCallback(IAsyncResult ar)
        {
            NamedPipeServerStream pipe = (NamedPipeServerStream)ar.AsyncState;

            pipe.EndWaitForConnection(ar);

            pipe.Disconnect();
            pipe.Close();
        }
    }
}
