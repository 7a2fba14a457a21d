/*
 * Checks whether a component binary or its host application needs updating, then either launches
 * the installed binary or downloads and installs new packages. The main thread only blocks on
 * ExitEventWaitHandle, while an STA worker thread does all the work. That handle is set when the
 * worker finishes, when the Windows session ends, or when another process signals the named setup
 * event. The worker refreshes an application XML and a component XML cached under the common
 * application data folder, compares the installed file version with the one in the component XML,
 * and on an update holds a named mutex while a background thread downloads, decrypts and installs
 * each package behind a modal progress dialog. Where a download of the XML files fails, it falls
 * back to running the local binary.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;

using SbkupStub.WPFUI;
using Microsoft.Win32;

namespace ImgUtilStub
{
    /// <summary>
    /// Holds the process entry point, the update worker, the two exit triggers and the local-binary
    /// fallback, all of which coordinate through the shared ExitEventWaitHandle.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Passed as the process's explicit AppUserModelID, which Windows uses to group this
        /// process's windows on the taskbar.
        /// </summary>
        private const string ImageProgId = "QuavoTor.ImageManager";

        /// <summary>
        /// The Local\ prefix places the named event in the per-session kernel namespace, so only
        /// processes in the same session share it.
        /// </summary>
        private const string QuavoTorSetupEvent = @"Local\QuavoTorSetupEvent";

        /// <summary>
        /// Shared exit signal for every thread: Main waits on it, and the worker, the
        /// session-ending handler and the setup watcher set it. Because it is auto-reset, one Set
        /// wakes the single waiter in Main.
        /// </summary>
        private static EventWaitHandle ExitEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        [STAThread]
        static void Main(string[] args)
        {
            // Set before any window is created, so every window this process opens is grouped
            // under ImageProgId.
            NativeMethods.SetCurrentProcessExplicitAppUserModelID(ImageProgId);
            // The watcher is a background thread, so it never keeps the process alive once Main
            // returns.
            new Thread(new ThreadStart(QuavoTorSetupWatcherRoutine))
            {
                IsBackground = true,
            }.Start();
            
            Thread worker = new Thread(new ParameterizedThreadStart(WorkThread));
            // WPF windows such as DownloadProgressDialog require an STA thread, so the worker must
            // be STA.
            worker.SetApartmentState(ApartmentState.STA);
            // Background, so returning from Main ends the process even if the worker is still
            // blocked in a dialog or download.
            worker.IsBackground = true;
            worker.Start(args);

            // Subscribed before waiting, so a logoff during a long download still releases Main
            // and lets the process exit.
            SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);
            // Blocks until one of the three sources sets the handle. Main then returns, and the
            // remaining background threads end with the process.
            ExitEventWaitHandle.WaitOne();
            SystemEvents.SessionEnding -= new SessionEndingEventHandler(SystemEvents_SessionEnding);
        }

        /// <summary>
        /// Runs the whole update decision on the STA thread. It receives the command-line array
        /// boxed as object, and every path out of it ends by setting ExitEventWaitHandle, either
        /// directly or through the finally block.
        /// </summary>
        private static void WorkThread(object data)
        {
            // The UI culture is switched to the installed language before App.InitApp, so resource
            // strings and dialogs load in that language. Nothing changes when the LCIDs already
            // match.
            int langId = RegeditUtil.GetQuavoTorInstalledUILangID();
            if (langId != Thread.CurrentThread.CurrentUICulture.LCID)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(langId);
            }

            App.InitApp();

            string[] args = (string[])data;
            // With updates disabled, the installed binary runs as-is. This return sits outside the
            // try/finally, so the exit handle is set explicitly just below.
            if (!RegeditUtil.IsDIPUSUpdateEnabled())
            {
                RunLocalBinFile(args);

                // Notify caller that we're done, when the download task ends
                ExitEventWaitHandle.Set();
                return;
            }

            // Stays zero unless the update branch creates the component mutex. The finally block
            // releases it only when it was created.
            IntPtr handle = IntPtr.Zero;
            var progressDialog = new DownloadProgressDialog();
            // Declared outside the try, so the finally block can see whether an update was
            // attempted.
            bool compNeedUpdate = false;

            try
            {
                // Both command-line calls run before any CommonUtil state is read below.
                CommonUtil.ProcesscommandLineFromQuavoTor(args);
                CommonUtil.PreProcessCmdline(args);
                // The progress dialog is centered on the caller's window only when a window handle
                // is known.
                if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
                {
                    progressDialog.SetWindowStartupCenter(CommonUtil.QuavoTorHandle);
                }

                // Compare if component mutex exists
                IntPtr mutex = NativeMethods.OpenMutex(1, false, CommonUtil.GetComponentName());
                // A non-zero handle means a mutex with the component name already exists, which
                // the update branch below also creates while it installs packages.
                if (mutex != IntPtr.Zero)
                {
                    // The warning and early return happen only for an ordinary launch (neither
                    // StubDownload nor RestartStubDownload) while a component process is running.
                    // A stub download or restart proceeds even with the mutex present.
                    if (!CommonUtil.StubDownload && !CommonUtil.RestartStubDownload
                        && CommonUtil.FindComponentProcess())
                    {
                        CommonUtil.DisplayWarningMessage(CommonUtil.QuavoTorHandle, string.Format(Properties.Resources.COMPONENT_UPDATING, Properties.Resources.COMPONENT_NAME));
                        CommonUtil.CloseNamedPipeForApplet(args);
                        return;
                    }

                    NativeMethods.ReleaseMutex(mutex);
                }

                bool componentSizeChanged = false;
                string downloadUrl = string.Empty;
                string downloadFileName = string.Empty;
                // Cache folder is CommonApplicationData\<app name>\DIPUS, for example
                // C:\ProgramData\<app name>\DIPUS on a default install.
                string dipusFolder = Path.Combine(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CommonUtil.GetAppName()),
                    "DIPUS");
                if (!Directory.Exists(dipusFolder))
                {
                    Directory.CreateDirectory(dipusFolder);
                }

                // The cached file name comes from the same URL used for the download at the
                // componentSizeChanged step, so the cached and freshly downloaded app XML share
                // one path.
                string appXmlFileName = FileUtil.GetDownloadFileNameFromUrl(CommonUtil.GetAppdownloadUrl());
                string destPath = Path.Combine(dipusFolder, appXmlFileName);

                AppInfo appInfo = new AppInfo();

                bool isLoadAppSuccess = false;

                // A cached app XML is kept unless it fails to parse or RegeditUtil.CheckUpdate
                // reports that its frequency says a new check is due. In those cases it is deleted
                // and componentSizeChanged forces a fresh download.
                if (File.Exists(destPath))
                {
                    isLoadAppSuccess = XmlUtil.LoadAppXml(Path.Combine(dipusFolder, appXmlFileName), ref appInfo);
                    if (!isLoadAppSuccess || RegeditUtil.CheckUpdate(appInfo.frequency))
                    {
                        componentSizeChanged = true;
                        appInfo = new AppInfo();
                        File.Delete(destPath);
                    }
                }
                else
                {
                    // With no cached app XML, the registry key tree is created first and a
                    // download is forced.
                    RegeditUtil.CreateDIPUSKeyTree();
                    componentSizeChanged = true;
                }

                bool componentXmlChanged = false;

                // componentSizeChanged here only means the app XML must be downloaded again.
                if (componentSizeChanged)
                {
                    // Never check and update QuavoTor at background, show nothing
                    downloadUrl = CommonUtil.GetAppdownloadUrl();
                    downloadFileName = FileUtil.GetDownloadFileNameFromUrl(downloadUrl);
                    destPath = Path.Combine(dipusFolder, downloadFileName);
                    // An empty or null message means success. Any text is shown to the user, and
                    // the installed binary runs instead.
                    string errMsg = HttpUtil.DownloadFile(downloadUrl, destPath);
                    if (!String.IsNullOrEmpty(errMsg))
                    {
                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, errMsg);
                        RunLocalBinFile(args);
                        return;
                    }

                    if (File.Exists(destPath))
                    {
                        try
                        {
                            // The Users group is resolved from its well-known SID rather than by
                            // name, so the account name matches the system language.
                            NTAccount sidUsers = new SecurityIdentifier(
                                WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)) as NTAccount;
                            FileUtil.AddFileSecurity(destPath, sidUsers.ToString(),
                                System.Security.AccessControl.FileSystemRights.FullControl,
                                System.Security.AccessControl.AccessControlType.Allow);
                        }
                        catch (Exception ex)
                        {
                            // Message layout is the localized permission error, a newline, then
                            // "HRESULT: <code>. <exception message>".
                            CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("{0}\nHRESULT: {1}. {2}",
                                string.Format(Properties.Resources.ERROR_SET_PERMISSIONS_FAILED, destPath), 
                                Marshal.GetHRForException(ex),
                                ex.Message));
                            CommonUtil.CloseNamedPipeForApplet(args);
                            return;
                        }

                        // A newly downloaded app XML always forces the component XML to be
                        // refreshed too.
                        componentXmlChanged = true;
                    }
                }

                // The app XML is reloaded from destPath whether it was cached or just downloaded.
                // Both cases use the same file.
                appInfo = new AppInfo();
                isLoadAppSuccess = XmlUtil.LoadAppXml(destPath, ref appInfo);

                string localFile = string.Empty;
                string localPath = string.Empty;
                ComponentInfo compInfo = new ComponentInfo();
                bool isLoadCompSuccess = false;

                // When the app XML was reused, the cached component XML is reused too, unless it
                // is missing or fails to parse.
                if (!componentXmlChanged)
                {
                    localFile = FileUtil.FindFile(dipusFolder, CommonUtil.GetComponentName() + ".xml");

                    // Overwrite the old local xml with the latest downloaded xml if above internal error
                    // And the new downloaded local xml does not exist
                    if (string.IsNullOrEmpty(localFile))
                    {
                        componentXmlChanged = true;
                    }
                    else
                    {
                        localPath = Path.Combine(dipusFolder, localFile);
                        isLoadCompSuccess = XmlUtil.LoadXml(localPath, ref compInfo);
                        if (!isLoadCompSuccess)
                        {
                            componentXmlChanged = true;
                            compInfo = new ComponentInfo();
                            // An unparseable component XML is deleted, so the refresh below starts
                            // from a clean folder.
                            File.Delete(localPath);
                        }
                    }
                }

                // Only the entry whose id equals CommonUtil.CurrentComponent is refreshed. If no
                // entry matches, nothing is downloaded, and the reload below decides whether to
                // continue.
                if (componentXmlChanged)
                {
                    // Never check and update QuavoTor at background, show nothing
                    foreach (Component component in appInfo.components)
                    {
                        if (component.id == CommonUtil.CurrentComponent)
                        {
                            // The component XML URL is built from both the app info and the
                            // matching component entry.
                            downloadUrl = CommonUtil.GetCheckComponentUpdateUrl(appInfo, component);
                            downloadFileName = FileUtil.GetDownloadFileNameFromUrl(downloadUrl);

                            string localXmlPath = FileUtil.FindFile(dipusFolder, CommonUtil.GetComponentName() + ".xml");
                            // The old component XML is deleted before the new one is fetched, so
                            // the FindFile lookup after the refresh can only find the new
                            // download.
                            string fullXmlPath = Path.Combine(dipusFolder, localXmlPath);
                            if (File.Exists(fullXmlPath))
                            {
                                File.Delete(fullXmlPath);
                            }

                            // On a download failure, the same fallback applies as for the app XML:
                            // show the error, then run the installed binary.
                            string errMsg = HttpUtil.DownloadFile(downloadUrl, Path.Combine(dipusFolder, downloadFileName));
                            if (!String.IsNullOrEmpty(errMsg))
                            {
                                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, errMsg);
                                RunLocalBinFile(args);
                                return;
                            }

                            if (File.Exists(Path.Combine(dipusFolder, downloadFileName)))
                            {
                                try
                                {
                                    NTAccount sidUsers = new SecurityIdentifier(
                                        WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)) as NTAccount;
                                    FileUtil.AddFileSecurity(Path.Combine(dipusFolder, downloadFileName), sidUsers.ToString(),
                                        System.Security.AccessControl.FileSystemRights.FullControl,
                                        System.Security.AccessControl.AccessControlType.Allow);
                                }
                                catch (Exception ex)
                                {
                                    CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("{0}\nHRESULT: {1}. {2}",
                                        string.Format(Properties.Resources.ERROR_SET_PERMISSIONS_FAILED,
                                        Path.Combine(dipusFolder, downloadFileName)),
                                        Marshal.GetHRForException(ex), ex.Message));
                                    CommonUtil.CloseNamedPipeForApplet(args);
                                    return;
                                }
                            }
                        }
                    }
                }

                // Check if we need to download components
                localFile = FileUtil.FindFile(dipusFolder, CommonUtil.GetComponentName() + ".xml");
                // The component XML is parsed again whichever path produced it. A parse failure
                // reports the path and falls back to the installed binary.
                localPath = Path.Combine(dipusFolder, localFile);
                isLoadCompSuccess = XmlUtil.LoadXml(localPath, ref compInfo);
                if (!isLoadCompSuccess)
                {
                    CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format(Properties.Resources.ERROR_XML_PRASE_FAILURE, localPath));
                    RunLocalBinFile(args);
                    return;
                }

                // Expected binary path: the registry install folder plus the bitness-specific
                // binary name for the component.
                string installLocation = Path.Combine(RegeditUtil.GetInstallFolder(), 
                                                      FileUtil.MakeBinFileNameWithBits(CommonUtil.GetComponentName()));
                // A missing binary or missing Aspose libraries forces an update without any
                // version comparison.
                if (!File.Exists(installLocation) || !CommonUtil.CheckAsposeLibsExist())
                {
                    compNeedUpdate = true;
                }
                else
                {
                    // Installed version is read from the binary's file version resource and
                    // compared with componentVersion from the component XML.
                    string installedVersion = FileVersionInfo.GetVersionInfo(installLocation).FileVersion;
                    string downloadVersion = compInfo.componentVersion;
                    // A result of -1 is taken as the installed version being behind the downloaded
                    // one. Equal or newer versions leave compNeedUpdate false.
                    if (FileUtil.CompareFullVersion(installedVersion, downloadVersion) == -1)
                    {
                        compNeedUpdate = true;
                    }
                }

                // Built with the update flag, and used below to start the component when no update
                // is needed.
                var cmdLine = new CmdlineUtil(args, compNeedUpdate);

                // With the component current, the host application itself may still be updated,
                // but only when the app XML lists it and the component XML sets
                // needUpdateQuavotor.
                if (!compNeedUpdate)
                {
                    // List.Find returns null when no entry has the QuavoTor id, and the null check
                    // skips the host check in that case.
                    Component quavotorComponent = appInfo.components.Find(x => x.id == ComponentID.QuavoTor);
                    if (quavotorComponent != null
                        && compInfo.needUpdateQuavotor)
                    {
                        string wzCurrentQuavoTorVersion = RegeditUtil.GetVersion();
                        // The registry version of the host is compared first with appVersion from
                        // the app XML, and only an older host triggers fetching the host's own
                        // XML.
                        if (FileUtil.CompareFullVersion(wzCurrentQuavoTorVersion, appInfo.appVersion) == -1)
                        {
                            bool isFailed = false;
                            downloadUrl = CommonUtil.GetCheckComponentUpdateUrl(appInfo, quavotorComponent);
                            downloadFileName = FileUtil.GetDownloadFileNameFromUrl(downloadUrl);

                            string fullPath = Path.Combine(dipusFolder, downloadFileName);
                            // A stale copy is removed first, so the file checked after the
                            // download is the new one.
                            if (File.Exists(fullPath))
                            {
                                File.Delete(fullPath);
                            }

                            string errMsg = HttpUtil.DownloadFile(downloadUrl, fullPath);
                            if (!String.IsNullOrEmpty(errMsg))
                            {
                                isFailed = true;
                                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, errMsg);
                                RunLocalBinFile(args);
                                return;
                            }

                            if (!isFailed
                                && File.Exists(fullPath))
                            {
                                try
                                {
                                    NTAccount sidUsers = new SecurityIdentifier(
                                        WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)) as NTAccount;
                                    FileUtil.AddFileSecurity(Path.Combine(dipusFolder, downloadFileName), sidUsers.ToString(),
                                        System.Security.AccessControl.FileSystemRights.FullControl,
                                        System.Security.AccessControl.AccessControlType.Allow);
                                }
                                catch (Exception ex)
                                {
                                    CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("{0}\nHRESULT: {1}. {2}", 
                                        string.Format(Properties.Resources.ERROR_SET_PERMISSIONS_FAILED, Path.Combine(dipusFolder, downloadFileName)), 
                                        Marshal.GetHRForException(ex),
                                        ex.Message));
                                    CommonUtil.CloseNamedPipeForApplet(args);
                                    ExitEventWaitHandle.Set();
                                    return;
                                }

                                // The downloaded host XML is parsed for its componentVersion. A
                                // parse failure returns, and the finally block still runs.
                                ComponentInfo wzCompInfo = new ComponentInfo();
                                if (!XmlUtil.LoadXml(fullPath, ref wzCompInfo))
                                {
                                    isFailed = true;
                                    CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, 
                                        string.Format(Properties.Resources.ERROR_XML_PRASE_FAILURE, fullPath));
                                    return;
                                }

                                // When the host's componentVersion is newer than the registry
                                // version, a registry flag is set for the host to act on at its
                                // next launch, and the whole host update is started instead of
                                // running the component.
                                if (!isFailed
                                    && FileUtil.CompareFullVersion(wzCurrentQuavoTorVersion,
                                    wzCompInfo.componentVersion) == -1)
                                {
                                    // Set flag to Quavotor, trigger Quavotor next launch to download components
                                    RegeditUtil.SetLastCheckResult(true);
                                    CommonUtil.UpdateWholeQuavoTor();
                                    CommonUtil.CloseNamedPipeForApplet(args); // start quavotor stop download
                                    ExitEventWaitHandle.Set();
                                    return;
                                }
                            }
                        }
                    }

                    // Even with no update needed, a missing binary is reported and the caller's
                    // pipe is closed, because nothing can be launched.
                    if (!File.Exists(installLocation))
                    {
                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle,
                            string.Format(Properties.Resources.COMPONENT_BIN_FILE_MISSING, Properties.Resources.COMPONENT_NAME));
                        CommonUtil.CloseNamedPipeForApplet(args);
                        return;
                    }

                    // Reset download update flag...
                    if (isLoadCompSuccess
                        && RegeditUtil.CheckUpdate(appInfo.frequency))
                    {
                        // Clears the due-update state only when the component XML loaded and
                        // CheckUpdate reports a check was due.
                        RegeditUtil.ResetUpdate();
                    }

                    // Run whole old components if no component need update
                    cmdLine.StartProcess();
                }
                else
                {
                    // The mutex takes the same name that the check at the top of the try opens, so
                    // another launch sees an update in progress. It is released in the finally
                    // block.
                    handle = NativeMethods.CreateMutex(IntPtr.Zero, false, CommonUtil.GetComponentName());

                    // Running component processes are stopped before any package is downloaded and
                    // installed.
                    CommonUtil.KillAllComponentProcess();
                    // A normal launch with packages to fetch does not download in this process.
                    // After confirmation, or directly on a restart, it relaunches itself through
                    // RunStubAdmin. A failed relaunch sets DownloadFail, so the finally block
                    // closes the pipe.
                    if (!CommonUtil.StubDownload
                        && compInfo.packages.Count > 0)
                    {
                        if (CommonUtil.RestartStubDownload
                            || CommonUtil.DisplayAppletMessage(
                                CommonUtil.QuavoTorHandle, 
                                string.Format(Properties.Resources.DOWNLOAD_CONFIRM_HEADER, Properties.Resources.COMPONENT_NAME), 
                                Properties.Resources.DOWNLOAD_CONFIRM))
                        {
                            progressDialog.DownloadFail = !CommonUtil.RunStubAdmin(args);
                        }
                        return;
                    }

                    // Begin download components
                    var downloadFail = false;
                    // Downloads run on a background thread while this STA thread stays inside
                    // progressDialog.ShowDialog. The thread ends the dialog by calling Close on
                    // its dispatcher.
                    new Thread(new ThreadStart(delegate
                    {
                        try
                        {
                        // Packages install in list order, and the first failure stops the loop, so
                        // later packages are not attempted.
                        foreach (Package package in compInfo.packages)
                        {
                            downloadUrl = CommonUtil.GetDownloadPackageUrl(compInfo.pkgBasePath, package);
                            string destFilePath = Path.Combine(
                                                      Path.Combine(
                                                          Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
                                                    "QuavoTor"), 
                                                    FileUtil.GetDownloadFileNameFromUrl(downloadUrl));
                            // An Aspose package is skipped when its XML is already in the cache
                            // folder and its libraries exist. Otherwise it downloads into
                            // Temp\<component name>.
                            if (package.packageName.ToLower().Contains("aspose"))
                            {
                                // if we have already got the XML of Aspose,
                                // and its dependency library DLLs exist, 
                                // do not download it to local temp
                                string fileName = Path.GetFileNameWithoutExtension(downloadUrl);
                                if (!String.IsNullOrEmpty(FileUtil.FindFile(dipusFolder, fileName + ".xml"))
                                    && CommonUtil.CheckAsposeLibsExist())
                                {
                                    continue;
                                }

                                string asposeTempDir = Path.Combine(Path.GetTempPath(), CommonUtil.GetComponentName());
                                if (!Directory.Exists(asposeTempDir))
                                {
                                    Directory.CreateDirectory(asposeTempDir);
                                }

                                destFilePath = Path.Combine(asposeTempDir, FileUtil.GetDownloadFileNameFromUrl(downloadUrl));
                            }

                            // A false result covers both a failed download and a cancel from the
                            // dialog.
                            if (progressDialog.DownloadFile(downloadUrl, destFilePath))
                            {
                                progressDialog.SetMarquee();

                                // The extraction folder is the archive path without its extension,
                                // for example ...\QuavoTor\pkg.zip gives ...\QuavoTor\pkg.
                                string extractPath = Path.Combine(Path.GetDirectoryName(destFilePath),
                                    Path.GetFileNameWithoutExtension(destFilePath));
                                if (!Directory.Exists(extractPath))
                                {
                                    Directory.CreateDirectory(extractPath);
                                }

                                ProcessStartInfo startInfo = new ProcessStartInfo();
                                startInfo.FileName = RegeditUtil.GetWzAddonsManagerPath();
                                // The add-ons manager decrypts the archive into extractPath. This
                                // thread waits for it, because the extracted files are used
                                // immediately afterwards.
                                startInfo.Arguments = "-destination \"" + extractPath + "\" -decrypt \"" + destFilePath + "\"";
                                Process process = Process.Start(startInfo);
                                process.WaitForExit();
                                if (process.ExitCode != 0)
                                {
                                    // The message box is raised through the dialog's dispatcher,
                                    // so it is created on the UI thread that owns the dialog.
                                    progressDialog.Dispatcher.Invoke(new Action(() => 
                                    {
                                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle,
                                            string.Format(Properties.Resources.VERIFY_PACKAGE_FAILED,
                                            package.packageName));
                                    }));

                                    // A failed verification removes both the archive and the
                                    // partial extraction, so a retry starts clean.
                                    if (File.Exists(destFilePath))
                                    {
                                        File.Delete(destFilePath);
                                    }

                                    if (Directory.Exists(extractPath))
                                    {
                                        Directory.Delete(extractPath, true);
                                    }

                                    downloadFail = true;
                                    break;
                                }

                                // The archive is no longer needed once extraction succeeded.
                                if (File.Exists(destFilePath))
                                {
                                    File.Delete(destFilePath);
                                }

                                // A package destination that is empty or does not exist falls back
                                // to the registry install folder.
                                string destination = package.destination;
                                if (string.IsNullOrEmpty(destination) 
                                    || !Directory.Exists(destination))
                                {
                                    destination = RegeditUtil.GetInstallFolder();
                                }

                                var diExtracted = new DirectoryInfo(extractPath);
                                // Same Temp\<component name> folder as the Aspose download folder.
                                // The launch app below is expected to be found here.
                                var quavotorTempDir = Path.Combine(Path.GetTempPath(),
                                    CommonUtil.GetComponentName());
                                // Copy files in Temp folder to temp dir
                                foreach (DirectoryInfo di in diExtracted.GetDirectories())
                                {
                                    // A subfolder named temp, in any letter case, is copied into
                                    // that temp folder and then removed from the extraction, so it
                                    // is not installed with the rest of the package.
                                    if (di.Name.ToLower().Equals("temp"))
                                    {
                                        if (!Directory.Exists(quavotorTempDir))
                                        {
                                            Directory.CreateDirectory(quavotorTempDir);
                                        }

                                        FileUtil.CopyFilesRecursively(di.FullName, quavotorTempDir);
                                        Directory.Delete(di.FullName, true);
                                    }
                                }

                                // A fresh CmdlineUtil per package has its launch target and
                                // arguments replaced for that package. The outer cmdLine is left
                                // untouched.
                                var cmdline = new CmdlineUtil(args, compNeedUpdate);
                                var launchApp = Path.Combine(quavotorTempDir, 
                                                             FileUtil.MakeExeFileName(CommonUtil.StubUpdateExeName));
                                cmdline.ResetLaunchApp(launchApp);
                                cmdline.ResetArguments(extractPath, destination, package.isAppletPackage, 
                                                       package.options.ToString(), Path.GetFileNameWithoutExtension(destFilePath));

                                // A failed start marks the download as failed, removes the
                                // extraction and stops the loop.
                                if (!cmdline.StartProcess())
                                {
                                    downloadFail = true;

                                    if (Directory.Exists(extractPath))
                                    {
                                        Directory.Delete(extractPath, true);
                                    }

                                    break;
                                }

                                // Non-applet packages are waited on, so each install finishes
                                // before the next package starts. Applet packages are left
                                // running.
                                if (!package.isAppletPackage)
                                {
                                    cmdline.WaitForExit();
                                }
                            }
                            else
                            {
                                // Cancelled or failed to download
                                downloadFail = true;
                                // The partial or cancelled download is removed before leaving the
                                // loop.
                                if (File.Exists(destFilePath))
                                {
                                    File.Delete(destFilePath);
                                }
                                break;
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the loop counts as a failure and is reported
                            // through the dialog's dispatcher with its HRESULT.
                            downloadFail = true;
                            progressDialog.Dispatcher.Invoke(new Action(() =>
                            {
                                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle,
                                    string.Format("HRESULT: {0}. {1}", Marshal.GetHRForException(ex), ex.Message));
                            }));
                        }

                        // The registry update state is cleared only after every package installed,
                        // including the case where the list is empty.
                        if (!downloadFail)
                        {
                            RegeditUtil.ResetUpdate();
                        }

                        // The failure flag is stored on the dialog before Close, so it is already
                        // set when ShowDialog returns and the finally block reads it.
                        progressDialog.Dispatcher.Invoke(new Action(() =>
                        {
                            progressDialog.DownloadFail = downloadFail;
                            progressDialog.Close();
                        }));
                    }))
                    {
                        // Below-normal priority keeps the download from competing with the
                        // dialog's UI thread.
                        Priority = ThreadPriority.BelowNormal,
                        IsBackground = true
                    }.Start();

                    // Blocks until the download thread closes the dialog. Control then falls
                    // through to the finally block.
                    progressDialog.ShowDialog();
                }
            }
            catch (Exception e)
            {
                // Any other exception on the worker is shown with its HRESULT. The finally block
                // still releases resources and signals exit.
                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle,
                    string.Format("HRESULT: {0}. {1}", Marshal.GetHRForException(e), e.Message));
                return;
            }
            finally
            {
                // The caller's pipe is closed only when an update was needed and the dialog
                // reports failure. Successful installs leave the pipe alone.
                if (compNeedUpdate
                    && progressDialog.DownloadFail)
                {
                    CommonUtil.CloseNamedPipeForApplet(args);
                }

                // Releases only the mutex this method created in the update branch.
                if (handle != IntPtr.Zero)
                {
                    NativeMethods.ReleaseMutex(handle);
                }

                // The caller's window is re-enabled on every exit path that reaches this finally
                // block.
                if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
                {
                    NativeMethods.EnableWindow(CommonUtil.QuavoTorHandle, true);
                }

                // Notify caller that we're done, when the download task ends
                ExitEventWaitHandle.Set();
            }
        }

        /// <summary>
        /// Lets Main return when the session ends, so the process does not stay blocked in WaitOne.
        /// </summary>
        private static void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            // Unblock main thread, then the process can exit cleanly
            ExitEventWaitHandle.Set();
            // Leaving Cancel false lets the logoff or shutdown proceed.
            e.Cancel = false;
        }

        /// <summary>
        /// The constructor opens the named manual-reset event, creating it if absent, and waits
        /// until another process sets it. That releases Main and ends this process.
        /// </summary>
        private static void QuavoTorSetupWatcherRoutine()
        {
            EventWaitHandle wzSetupEvent = new EventWaitHandle(false, EventResetMode.ManualReset, QuavoTorSetupEvent);
            wzSetupEvent.WaitOne();

            // Unblock main thread, then the process can exit cleanly
            ExitEventWaitHandle.Set();
        }

        /// <summary>
        /// Fallback used whenever an update cannot proceed. It starts the installed binary without
        /// the update flag when that binary exists, and otherwise closes the caller's pipe so the
        /// caller is not left waiting.
        /// </summary>
        private static void RunLocalBinFile(string[] args)
        {
            if (File.Exists(Path.Combine(RegeditUtil.GetInstallFolder(), FileUtil.MakeBinFileNameWithBits(CommonUtil.GetComponentName()))))
            {
                CmdlineUtil cmdline = new CmdlineUtil(args, false);
                cmdline.StartProcess();
            }
            else
            {
                CommonUtil.CloseNamedPipeForApplet(args);
            }
        }
    }
}
