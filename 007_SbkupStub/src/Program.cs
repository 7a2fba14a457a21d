/*
 * Acts as a launcher stub that either starts the installed component binary directly or first
 * refreshes it from downloaded update descriptions. Main sets the process app user model ID,
 * starts a watcher thread and an STA worker thread, then blocks on ExitEventWaitHandle until the
 * worker finishes, the named setup event is signaled, or the session ends. The worker keeps an app
 * XML and a component XML in a DIPUS folder under common application data, fetching them again
 * when they are missing, unparsable, or due by the registry check frequency. It then compares the
 * installed binary's file version with the advertised one. A current component is launched, or the
 * whole product is updated instead; an outdated one has its packages downloaded, decrypted and
 * installed on a background thread while a progress dialog runs modally.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace SbkupStub
{
    class Program
    {
        /// <summary>
        /// Passed to SetCurrentProcessExplicitAppUserModelID as this process's explicit app user
        /// model ID.
        /// </summary>
        private const string SBkUpProgId = "QuavoTor.SecureBackup";
        /// <summary>
        /// Name of a manual-reset event in the session-local namespace; when any process sets it,
        /// the watcher thread releases Main so the stub exits.
        /// </summary>
        private const string QuavoTorSetupEvent = @"Local\QuavoTorSetupEvent";
        /// <summary>
        /// Auto-reset event Main waits on. The worker, the setup watcher and the session-ending
        /// handler each set it; Main waits only once, so later sets have no further effect.
        /// </summary>
        private static EventWaitHandle ExitEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        [STAThread]
        static void Main(string[] args)
        {
            // Set first, before the worker can create any window.
            NativeMethods.SetCurrentProcessExplicitAppUserModelID(SBkUpProgId);

            // Background thread, so it never keeps the process alive; it only blocks until the
            // named setup event fires.
            new Thread(QuavoTorSetupWatcherRoutine)
            {
                IsBackground = true,
            }.Start();

            // The progress dialog is WPF, which needs an STA thread, so the worker is made STA
            // before Start; SetApartmentState throws once the thread has started.
            Thread workThread = new Thread(WorkThread);
            workThread.SetApartmentState(ApartmentState.STA);
            // Also background: once Main returns after the exit event, the process ends even if
            // the worker is still inside a dialog.
            workThread.IsBackground = true;
            // args travels as the thread parameter and is cast back to string[] in WorkThread.
            workThread.Start(args);

            // Subscribed only around the wait so that a logoff or shutdown also releases Main.
            Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(SystemEvents_SessionEnding);
            ExitEventWaitHandle.WaitOne();
            // Removing a new delegate instance works because delegate equality compares target and
            // method.
            Microsoft.Win32.SystemEvents.SessionEnding -= new Microsoft.Win32.SessionEndingEventHandler(SystemEvents_SessionEnding);
        }

        /// <summary>
        /// Chooses between running the installed binary and updating it. Returns inside the try
        /// reach the finally block, which sets ExitEventWaitHandle; the one early return before the
        /// try sets it explicitly.
        /// </summary>
        private static void WorkThread(Object data)
        {
            // Declared at method scope so the package thread's anonymous delegate captures and
            // writes these same variables.
            ComponentInfo componentInfo;
            string downloadUrl;
            bool downloadFail;

            // The culture is switched only when the registry-chosen LCID differs from the
            // thread's, so resource strings below load in that language.
            int lcid = RegeditUtil.GetQuavoTorInstalledUILangID();
            if (lcid != Thread.CurrentThread.CurrentUICulture.LCID)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lcid);
            }

            // Runs before the progress dialog below is constructed.
            App.InitApp();

            string[] args = data as string[];
            // With updates disabled by policy, the existing binary is launched if present and the
            // stub exits without touching the registry tree, the XML files or the mutex.
            if (!RegeditUtil.IsDIPUSUpdateEnabled())
            {
                RunLocalBinFile(args);
                ExitEventWaitHandle.Set();
                return;
            }

            // Stays zero unless this process creates the component mutex; finally releases it only
            // in that case.
            IntPtr localMutex = IntPtr.Zero;
            // Created up front so the finally block and the package thread can reference it, even
            // on paths that never show it.
            SbkupStub.WPFUI.DownloadProgressDialog progressDialog = new SbkupStub.WPFUI.DownloadProgressDialog();
            bool compNeedUpdate = false;
            try
            {
                // QuavoTorHandle, StubDownload and RestartStubDownload are read only after these
                // two calls.
                CommonUtil.ProcesscommandLineFromQuavoTor(args);
                CommonUtil.PreProcessCmdline(args);

                // With a parent handle the dialog is centered on that window; with zero it keeps
                // its default placement.
                if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
                {
                    SbkupStub.WPFUI.SetWindowStartupCenterExtension.SetWindowStartupCenter(progressDialog, CommonUtil.QuavoTorHandle);
                }

                // Probes for an existing mutex named after the component; a non-zero handle means
                // some process created one.
                IntPtr remoteMutex = NativeMethods.OpenMutex(1, false, CommonUtil.GetComponentName());
                if (remoteMutex != IntPtr.Zero)
                {
                    // Another update is treated as running only when this is not a stub-driven
                    // (re)download and a component process is found; the user is warned and the
                    // worker ends through finally.
                    if (!CommonUtil.StubDownload && !CommonUtil.RestartStubDownload && CommonUtil.FindComponentProcess())
                    {
                        string message = string.Format(Properties.Resources.COMPONENT_UPDATING, Properties.Resources.COMPONENT_NAME);
                        CommonUtil.DisplayWarningMessage(CommonUtil.QuavoTorHandle, message);
                        return;
                    }
                    NativeMethods.ReleaseMutex(remoteMutex);
                }

                bool downloadStubFomXml = false;
                // Cache folder: CommonApplicationData, then the app name, then DIPUS; created on
                // first run so later downloads have a target directory.
                string appBasePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CommonUtil.GetAppName()), "DIPUS");
                if (!Directory.Exists(appBasePath))
                {
                    Directory.CreateDirectory(appBasePath);
                }
                // The cached app XML is named by the file part of the app download URL, the same
                // name a fresh download is saved under.
                string appDownloadLink = FileUtil.GetDownloadFileNameFromUrl(CommonUtil.GetAppdownloadUrl());
                string xmlPath = Path.Combine(appBasePath, appDownloadLink);
                bool ret = false;
                AppInfo appInfo = new AppInfo();
                if (File.Exists(xmlPath))
                {
                    ret = XmlUtil.LoadAppXml(Path.Combine(appBasePath, appDownloadLink), ref appInfo);
                    // A cached app XML is discarded when it fails to parse or when CheckUpdate
                    // says the interval has passed; deleting it means a failed refetch leaves no
                    // stale copy behind.
                    if (!ret || RegeditUtil.CheckUpdate(appInfo.frequency))
                    {
                        downloadStubFomXml = true;
                        appInfo = new AppInfo();
                        File.Delete(xmlPath);
                    }
                }
                else
                {
                    // First run with no cache: the HKCU key tree is created before CheckUpdate or
                    // ResetUpdate need it.
                    RegeditUtil.CreateDIPUSKeyTree();
                    downloadStubFomXml = true;
                }

                downloadUrl = string.Empty;
                string downloadFilename = string.Empty;
                bool needDownload = false;
                if (downloadStubFomXml)
                {
                    downloadUrl = CommonUtil.GetAppdownloadUrl();
                    downloadFilename = FileUtil.GetDownloadFileNameFromUrl(downloadUrl);
                    xmlPath = Path.Combine(appBasePath, downloadFilename);

                    // Download errors come back as a message string; null or empty means success.
                    string errorMsg = HttpUtil.DownloadFile(downloadUrl, xmlPath);
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        // A failed fetch shows the error and still starts the existing binary, so
                        // a failed update check does not block the component.
                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, errorMsg);
                        RunLocalBinFile(args);
                        return;
                    }
                    else
                    {
                        if (File.Exists(xmlPath))
                        {
                            try
                            {
                                // Grants the built-in Users group full control of the shared
                                // cached file; the well-known SID is translated to its localized
                                // account name because AddFileSecurity takes a name string.
                                SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                                NTAccount usersAccount = usersSid.Translate(typeof(NTAccount)) as NTAccount;
                                FileUtil.AddFileSecurity(xmlPath, usersAccount.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                            }
                            catch (Exception ex)
                            {
                                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("{0}\nHRESULT: {1}. {2}", string.Format(Properties.Resources.ERROR_SET_PERMISSIONS_FAILED, (object)xmlPath), Marshal.GetHRForException(ex), ex.Message));
                                return;
                            }
                            // A freshly fetched app XML forces the component XML to be fetched
                            // too, because the component URL is built from the new app XML.
                            needDownload = true;
                        }
                    }
                }

                // appInfo is rebuilt from xmlPath, which is either the cached file or the one just
                // downloaded.
                appInfo = new AppInfo();
                ret = XmlUtil.LoadAppXml(xmlPath, ref appInfo);
                string componentFilename = string.Empty;
                string comp_xmlPath = string.Empty;
                componentInfo = new ComponentInfo();
                if (!needDownload)
                {
                    // Without a forced download the cached component XML is reused; a missing one,
                    // or one that fails to parse (which is also deleted), triggers a fresh
                    // download.
                    componentFilename = FileUtil.FindFile(appBasePath, CommonUtil.GetComponentName() + ".xml");
                    if (string.IsNullOrEmpty(componentFilename))
                    {
                        needDownload = true;
                    }
                    else
                    {
                        comp_xmlPath = Path.Combine(appBasePath, componentFilename);
                        ret = XmlUtil.LoadXml(comp_xmlPath, ref componentInfo);
                        if (!ret)
                        {
                            needDownload = true;
                            componentInfo = new ComponentInfo();
                            File.Delete(comp_xmlPath);
                        }
                    }
                }

                if (needDownload)
                {
                    // Download component updating information
                    foreach (Component component in appInfo.components)
                    {
                        // Only the entry whose id equals CommonUtil.CurrentComponent is fetched;
                        // with no match nothing is downloaded and the reload below has no new file
                        // to read.
                        if (component.id == CommonUtil.CurrentComponent)
                        {
                            string compUpdateUrl = CommonUtil.GetCheckComponentUpdateUrl(appInfo, component);
                            downloadFilename = FileUtil.GetDownloadFileNameFromUrl(compUpdateUrl);
                            // The previous component XML is removed first, so FindFile afterward
                            // can only pick up the freshly downloaded file.
                            string oldFileName = FileUtil.FindFile(appBasePath, CommonUtil.GetComponentName() + ".xml");
                            string oldXmlFilePath = Path.Combine(appBasePath, oldFileName);
                            if (File.Exists(oldXmlFilePath))
                            {
                                File.Delete(oldXmlFilePath);
                            }

                            string errorMsg = HttpUtil.DownloadFile(compUpdateUrl, Path.Combine(appBasePath, downloadFilename));
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, errorMsg);
                                RunLocalBinFile(args);
                                return;
                            }
                            else
                            {
                                if (File.Exists(Path.Combine(appBasePath, downloadFilename)))
                                {
                                    try
                                    {
                                        SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                                        NTAccount usersAccount = usersSid.Translate(typeof(NTAccount)) as NTAccount;
                                        FileUtil.AddFileSecurity(Path.Combine(appBasePath, downloadFilename), usersAccount.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                                    }
                                    catch (Exception ex)
                                    {
                                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("{0}\nHRESULT: {1}. {2}", string.Format(Properties.Resources.ERROR_SET_PERMISSIONS_FAILED, (object)Path.Combine(appBasePath, downloadFilename)), Marshal.GetHRForException(ex), ex.Message));
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Final load after any download; a parse failure shows an error and falls back to
                // launching the installed binary.
                componentFilename = FileUtil.FindFile(appBasePath, CommonUtil.GetComponentName() + ".xml");
                comp_xmlPath = Path.Combine(appBasePath, componentFilename);
                ret = XmlUtil.LoadXml(comp_xmlPath, ref componentInfo);
                if (!ret)
                {
                    string message = string.Format(Properties.Resources.ERROR_XML_PRASE_FAILURE, comp_xmlPath);
                    CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, message);
                    RunLocalBinFile(args);
                    return;
                }

                // Installed binary: the folder of the registered executable plus the
                // bitness-specific name from MakeBinFileNameWithBits.
                string binPath = Path.Combine(RegeditUtil.GetInstallFolder(), FileUtil.MakeBinFileNameWithBits(CommonUtil.GetComponentName()));
                if (!File.Exists(binPath))
                {
                    compNeedUpdate = true;
                }
                else
                {
                    string curVersion = FileVersionInfo.GetVersionInfo(binPath).FileVersion;
                    string newVersion = componentInfo.componentVersion;
                    // CompareFullVersion returning -1 means the installed file version is older
                    // than componentVersion, which marks an update; equal or newer leaves
                    // compNeedUpdate false.
                    if (FileUtil.CompareFullVersion(curVersion, newVersion) == -1)
                    {
                        compNeedUpdate = true;
                    }
                }

                // Built before the branch so the up-to-date path launches with these arguments and
                // flag.
                CmdlineUtil cmdlineUtil = new CmdlineUtil(args, compNeedUpdate);

                // Up-to-date component: optionally hand off to a whole-product update, otherwise
                // launch the component and return.
                if (!compNeedUpdate)
                {
                    // Download QuavoTor updating information
                    Component quavotor = appInfo.components.Find(x => { return x.id == ComponentID.QuavoTor; });
                    // Considered only when the app XML lists the product entry and the component
                    // XML sets needUpdateQuavotor.
                    if (quavotor != null && componentInfo.needUpdateQuavotor)
                    {
                        string curQuavoTorVersion = RegeditUtil.GetVersion();
                        // The registry version is first compared with appVersion from the app XML;
                        // only when it is older is the product XML downloaded and compared against
                        // its componentVersion.
                        if (FileUtil.CompareFullVersion(curQuavoTorVersion, appInfo.appVersion) == -1)
                        {
                            bool needUpdate = false;
                            downloadUrl = CommonUtil.GetCheckComponentUpdateUrl(appInfo, quavotor);
                            downloadFilename = FileUtil.GetDownloadFileNameFromUrl(downloadUrl);
                            string quavotor_xmlPath = Path.Combine(appBasePath, downloadFilename);
                            if (File.Exists(quavotor_xmlPath))
                            {
                                File.Delete(quavotor_xmlPath);
                            }

                            string errorMsg = HttpUtil.DownloadFile(downloadUrl, quavotor_xmlPath);
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                needUpdate = true;
                                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, errorMsg);
                                RunLocalBinFile(args);
                                return;
                            }
                            else
                            {
                                if (!needUpdate && File.Exists(quavotor_xmlPath))
                                {
                                    try
                                    {
                                        SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                                        NTAccount usersAccount = usersSid.Translate(typeof(NTAccount)) as NTAccount;
                                        FileUtil.AddFileSecurity(Path.Combine(appBasePath, downloadFilename), usersAccount.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                                    }
                                    catch (Exception ex)
                                    {
                                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("{0}\nHRESULT: {1}. {2}", string.Format(Properties.Resources.ERROR_SET_PERMISSIONS_FAILED, (object)Path.Combine(appBasePath, downloadFilename)), Marshal.GetHRForException(ex), ex.Message));
                                        ExitEventWaitHandle.Set();
                                        return;
                                    }

                                    ComponentInfo quavotorInfo = new ComponentInfo();
                                    ret = XmlUtil.LoadXml(quavotor_xmlPath, ref quavotorInfo);
                                    if (!ret)
                                    {
                                        needUpdate = true;
                                        string message = string.Format(Properties.Resources.ERROR_XML_PRASE_FAILURE, quavotor_xmlPath);
                                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, message);
                                        return;
                                    }

                                    // A newer product version records a positive check result and
                                    // starts UpdateWholeQuavoTor instead of the component.
                                    if (!needUpdate && FileUtil.CompareFullVersion(curQuavoTorVersion, quavotorInfo.componentVersion) == -1)
                                    {
                                        RegeditUtil.SetLastCheckResult(true);
                                        CommonUtil.UpdateWholeQuavoTor();
                                        ExitEventWaitHandle.Set();
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    // A binary missing at this point is reported rather than launched.
                    if (!File.Exists(binPath))
                    {
                        CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format(Properties.Resources.COMPONENT_BIN_FILE_MISSING, (object)Properties.Resources.COMPONENT_NAME));
                        return;
                    }
                    // ret holds the last XML load result; when it succeeded and the interval has
                    // passed, today's date is stamped, so the next run reuses the cache.
                    if (ret && RegeditUtil.CheckUpdate(appInfo.frequency))
                    {
                        RegeditUtil.ResetUpdate();
                    }
                    cmdlineUtil.StartProcess();
                    return;
                }

                // Outdated or missing binary: this process creates the component-named mutex that
                // the probe above looks for, then ends running component processes before packages
                // are installed over them.
                localMutex = NativeMethods.CreateMutex(IntPtr.Zero, false, CommonUtil.GetComponentName());
                CommonUtil.KillAllComponentProcess();

                // A run that is not a stub download installs nothing itself: with packages, the
                // user is asked (RestartStubDownload skips the prompt), RunStubAdmin is called,
                // and this run returns. With no packages it falls through to a download thread
                // with nothing to do.
                if (!CommonUtil.StubDownload)
                {
                    if (componentInfo.packages.Count > 0)
                    {
                        string message = string.Format(Properties.Resources.DOWNLOAD_CONFIRM_HEADER, Properties.Resources.COMPONENT_NAME);
                        string confirmMessage = string.Format(Properties.Resources.DOWNLOAD_CONFIRM, Properties.Resources.COMPONENT_NAME);
                        if (CommonUtil.RestartStubDownload || CommonUtil.DisplayAppletMessage(CommonUtil.QuavoTorHandle, message, confirmMessage))
                        {
                            progressDialog.DownloadFail = !CommonUtil.RunStubAdmin(args);
                        }
                        return;
                    }
                }
                
                downloadFail = false;
                // Package work runs on a background thread while this STA thread blocks in
                // ShowDialog; UI calls from it go through progressDialog.Dispatcher.Invoke.
                new Thread(new ThreadStart(delegate ()
                {
                    try
                    {
                    foreach (Package package in componentInfo.packages)
                    {
                        // Packages whose lowercased name contains this text are skipped when
                        // CheckAsposeLibsExist reports the libraries as already present.
                        if (package.packageName.ToLower().Contains("aspose"))
                        {
                            if (CommonUtil.CheckAsposeLibsExist())
                                continue;
                        }
                        downloadUrl = CommonUtil.GetDownloadPackageUrl(componentInfo.pkgBasePath, package);
                        // Saved under a folder in LocalApplicationData with the URL's file name;
                        // for example a URL ending in pkg.zip is saved as pkg.zip there and
                        // extracted into a sibling folder pkg.
                        string pkgPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuavoTor"), FileUtil.GetDownloadFileNameFromUrl(downloadUrl));
                        if (progressDialog.DownloadFile(downloadUrl, pkgPath))
                        {
                            // After the download finishes, the dialog switches to an indeterminate
                            // marquee for the extraction and install steps.
                            progressDialog.SetMarquee();

                            string extractPath = Path.Combine(Path.GetDirectoryName(pkgPath), Path.GetFileNameWithoutExtension(pkgPath));
                            if (!Directory.Exists(extractPath))
                            {
                                Directory.CreateDirectory(extractPath);
                            }

                            // WzAddonsManager from the install folder is run with -destination and
                            // -decrypt and is waited for; a non-zero exit code counts as a failed
                            // verification.
                            ProcessStartInfo start = new ProcessStartInfo();
                            start.FileName = RegeditUtil.GetWzAddonsManagerPath();
                            start.Arguments = "-destination \"" + extractPath + "\"" + " " + "-decrypt" + " \"" + pkgPath + "\"";
                            Process pRemove = Process.Start(start);
                            pRemove.WaitForExit();

                            if (pRemove.ExitCode != 0)
                            {
                                // The error is shown on the dialog's thread; then the archive and
                                // extraction folder are removed and the loop stops.
                                progressDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(delegate ()
                                {
                                    CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format(Properties.Resources.VERIFY_PACKAGE_FAILED, package.packageName));
                                }));
                                if (File.Exists(pkgPath))
                                {
                                    File.Delete(pkgPath);
                                }
                                if (Directory.Exists(extractPath))
                                {
                                    Directory.Delete(extractPath, true);
                                }
                                downloadFail = true;
                                break;
                            }

                            // After a successful extraction the downloaded archive is no longer
                            // needed.
                            if (File.Exists(pkgPath))
                            {
                                File.Delete(pkgPath);
                            }

                            string destination = package.destination;

                            // An empty or nonexistent package destination falls back to the
                            // install folder.
                            if (string.IsNullOrEmpty(destination) || !Directory.Exists(destination))
                                destination = RegeditUtil.GetInstallFolder();

                            DirectoryInfo info = new DirectoryInfo(extractPath);
                            string tempPath = Path.Combine(Path.GetTempPath(), CommonUtil.GetComponentName());
                            // Any top-level folder named temp, compared case-insensitively, is
                            // copied to a per-component folder under the system temp path and then
                            // deleted, which moves it; the update executable launched next is
                            // taken from there.
                            foreach (var direction in info.GetDirectories())
                            {
                                if (direction.Name.ToLower().Equals("temp"))
                                {
                                    if (!Directory.Exists(tempPath))
                                    {
                                        Directory.CreateDirectory(tempPath);
                                    }

                                    FileUtil.CopyFilesRecursively(direction.FullName, tempPath);
                                    Directory.Delete(direction.FullName, true);
                                }
                            }

                            // A new CmdlineUtil per package is retargeted to the update
                            // executable, with the extraction folder, destination, applet flag,
                            // options and package base name as arguments.
                            CmdlineUtil cmdlinehw = new CmdlineUtil(args, compNeedUpdate);
                            String launchApp = Path.Combine(tempPath, FileUtil.MakeExeFileName(CommonUtil.StubUpdateExeName));
                            cmdlinehw.ResetLaunchApp(launchApp);
                            cmdlinehw.ResetArguments(extractPath, destination, package.isAppletPackage, package.options.ToString(), Path.GetFileNameWithoutExtension(pkgPath));
                            bool ibResult = cmdlinehw.StartProcess();
                            // If the updater cannot start, the extraction is removed and the
                            // remaining packages are skipped.
                            if (!ibResult)
                            {
                                downloadFail = true;
                                if (Directory.Exists(extractPath))
                                {
                                    Directory.Delete(extractPath, true);
                                }
                                break;
                            }

                            // Non-applet packages are installed one after another by waiting for
                            // each updater; applet packages are started without waiting.
                            if (!package.isAppletPackage)
                            {
                                cmdlinehw.WaitForExit();
                            }
                        }
                        else
                        {
                            // DownloadFile returning false counts as failure; any partial file is
                            // deleted and the loop stops.
                            downloadFail = true;
                            if (File.Exists(pkgPath))
                            {
                                File.Delete(pkgPath);
                            }
                            break;
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions on this thread are shown through the dialog's dispatcher,
                        // like the other messages from this thread.
                        downloadFail = true;
                        progressDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(delegate ()
                        {
                            CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("HRESULT: {0}. {1}", Marshal.GetHRForException(ex), ex.Message));
                        }));
                    }

                    // Only a run with no failure stamps the last-check date; a failure leaves the
                    // previous date in place.
                    if (!downloadFail)
                    {
                        RegeditUtil.ResetUpdate();
                    }

                    // Closing the dialog ends ShowDialog on the worker thread, which then returns
                    // through finally.
                    progressDialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(delegate ()
                    {
                        progressDialog.DownloadFail = downloadFail;
                        progressDialog.Close();
                    }));
                }))
                {
                    Priority = ThreadPriority.BelowNormal,
                    IsBackground = true,
                }.Start();

                // Blocks until the package thread closes the dialog.
                progressDialog.ShowDialog();
                return;
            }
            catch (Exception ex)
            {
                CommonUtil.DisplayErrorMessage(CommonUtil.QuavoTorHandle, string.Format("HRESULT: {0}. {1}", Marshal.GetHRForException(ex), ex.Message));
                return;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns: it releases the
                // mutex this process created, re-enables the caller's window and lets Main finish.
                if (localMutex != IntPtr.Zero)
                {
                    NativeMethods.ReleaseMutex(localMutex);
                }

                if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
                {
                    NativeMethods.EnableWindow(CommonUtil.QuavoTorHandle, true);
                }

                ExitEventWaitHandle.Set();
            }
        }
        /// <summary>
        /// Releases Main when the user logs off or shuts down; Cancel stays false so the session
        /// end is not blocked.
        /// </summary>
        private static void SystemEvents_SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            ExitEventWaitHandle.Set();
            e.Cancel = false;
        }
        private static void QuavoTorSetupWatcherRoutine()
        {
            // Opens the named manual-reset event, or creates it unsignaled, and waits on it
            // indefinitely.
            var eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, QuavoTorSetupEvent);
            eventWaitHandle.WaitOne();
            ExitEventWaitHandle.Set();
        }

        /// <summary>
        /// Fallback launch: starts the installed binary with the original arguments and the
        /// no-update flag, and does nothing when the file is absent.
        /// </summary>
        private static void RunLocalBinFile(string[] args)
        {
            if (File.Exists(Path.Combine(RegeditUtil.GetInstallFolder(), FileUtil.MakeBinFileNameWithBits(CommonUtil.GetComponentName()))))
            {
                CmdlineUtil cmdlineUtil = new CmdlineUtil(args, false);
                cmdlineUtil.StartProcess();
            }
        }
    }
}
