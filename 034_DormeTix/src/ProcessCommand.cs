/*
 * Drives one run of the updater: it reads command-line switches, compares a remote app manifest
 * and component manifest with the installed version, and downloads and installs an MSI package.
 * ProcessCommandLine must run first, because the caller picks the mode from the flags it sets.
 * DoCheckForUpdate or DoCheckForUpdateLazy fill _appInfo and _componentInfo and set HasUpdate.
 * GetMsiPackageDownloadUrl then reads _componentInfo to build the package URL that DoUpdate
 * downloads and installs. Manifests are cached in a DIPUS subfolder of the common application data
 * folder, while installers and logs go to a temp subfolder named after the executable.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Threading;
using DormeTix.WPFUI;
using System.Diagnostics;
using DormeTix.Properties;

namespace DormeTix
{
    public class ProcessCommand
    {
        /// <summary>
        /// Subfolder under CommonApplicationData and the app name where both manifests are cached;
        /// DoCheckForUpdate, DoCheckForUpdateLazy and GetMsiPackageDownloadUrl all build the same
        /// path from it.
        /// </summary>
        private const string DipusFolderName = "DIPUS";
        private bool _onlyCheck;
        private bool _onlyCheckLazy;
        private bool _promptUserIfNoUpdate;
        private bool _update;
        private bool _scheduleTask;
        private bool _hasUpdate;
        /// <summary>
        /// Starts as an empty object and is replaced by the XML loaders; GetMsiPackageDownloadUrl
        /// reuses whatever the last check left here.
        /// </summary>
        private AppInfo _appInfo;
        private ComponentInfo _componentInfo;
        /// <summary>
        /// Holds the last fatal, error or warning text from the installer callback. It is never
        /// cleared between installs, and DoUpdate reads it after the dialog closes.
        /// </summary>
        private string _installErrorMsg;
        public bool OnlyCheck
        {
            get { return _onlyCheck; } 
        }
        public bool OnlyCheckLazy
        {
            get { return _onlyCheckLazy; }
        }
        public bool PromptUserIfNoUpdate
        {
            get { return _promptUserIfNoUpdate; }
        }
        public bool Update
        {
            get { return _update; }
        }
        public bool ScheduleTask
        {
            get { return _scheduleTask; }
        }

        public bool HasUpdate
        {
            get { return _hasUpdate; }
        }
        public ProcessCommand()
        {
            _hasUpdate = false;
            _appInfo = new AppInfo();
            _componentInfo = new ComponentInfo();
        }

        /// <summary>
        /// Scans arguments in order. /h:&lt;number&gt; stores a window handle. /schedule or /update
        /// sets the matching mode and returns true at once, so later arguments are ignored and the
        /// window is not disabled. Otherwise the result is true only when /onlycheck or
        /// /onlychecklazy was seen. For example, {"/h:1234","/onlycheck"} returns true and disables
        /// window 1234, while {"/shownoupdate"} alone returns false.
        /// </summary>
        public bool ProcessCommandLine(string[] args)
        {
            foreach (string arg in args)
            {
                if(arg.StartsWith("/h:"))
                {
                    string hQuavoTor = arg.Substring(3);
                    // long.Parse throws on a non-numeric value after the prefix; the number is
                    // used directly as a window handle.
                    CommonUtil.QuavoTorHandle = new IntPtr(long.Parse(hQuavoTor));
                }
                else if (((arg == "/schedule") || (arg == "/update")))
                {
                    // Exactly one of _scheduleTask and _update ends up true.
                    _scheduleTask = arg == "/schedule";
                    _update = !_scheduleTask;
                    return true;
                }


                if (arg == "/onlycheck")
                {
                    _onlyCheck = true;
                }
                if(arg == "/onlychecklazy")
                {
                    _onlyCheckLazy = true;
                }
                else if (arg == "/shownoupdate")
                {
                    _promptUserIfNoUpdate = true;
                }
            }
            // The window stays disabled until WorkThread's finally block enables it again.
            if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
            {
                NativeMethods.EnableWindow(CommonUtil.QuavoTorHandle, false);
            }

            return _onlyCheck || _onlyCheckLazy;
        }

        /// <summary>
        /// Recreates the scheduled task. An existing task is deleted first, and any failure to
        /// delete is caught and ignored so that creation is still attempted. Returns true when
        /// CreateTask returns a non-null task.
        /// </summary>
        public bool DoScheduleTask()
        {
            if (TaskScheduler.GetTask() != null)
            {
                try
                {
                    TaskScheduler.DeleteTask();
                }
                catch(Exception ex)
                {
                    ex.ToString();
                }
            }
            return TaskScheduler.CreateTask() != null;
        }

        /// <summary>
        /// Always downloads fresh copies of both manifests. The app manifest is fetched,
        /// hash-checked, opened to the built-in Users group and loaded into _appInfo. A version
        /// result other than -1, or no entry for CurrentComponent, ends the check with success and
        /// HasUpdate false. Otherwise the component manifest goes through the same steps and sets
        /// HasUpdate. Any download, hash, permission or parse failure returns false with errorMsg
        /// set and leaves HasUpdate unchanged.
        /// </summary>
        public bool DoCheckForUpdate(ref string errorMsg)
        {
            // The return value of CreateDirectory is used as the folder path, so the folder exists
            // before the download writes into it.
            string folder = CommonUtil.CreateDirectory(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CommonUtil.GetAppName()),DipusFolderName));
            string version = RegeditUtil.GetVersion();
            string url = CommonUtil.GetAppdownloadUrl();
            string fileName = FileUtil.GetDownloadFileNameFromUrl(url);
            string path = Path.Combine(folder, fileName);
            // Deleting the old copy first means a stale manifest cannot be hashed or parsed if
            // this download writes nothing.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            string error = HttpUtil.DownloadFile(url, path);
            if (!string.IsNullOrEmpty(error))
            {
                errorMsg = error;
                return false;
            }

            // If the download reports no error but no file exists, the hash and permission steps
            // are skipped and LoadAppXml decides the outcome.
            if (File.Exists(path))
            {
                // A hash mismatch is reported with the same parse-failure message as a bad XML
                // file.
                if (!HttpUtil.CheckHashForDownloadedFile(url, path))
                {
                    errorMsg = string.Format(Resources.ERROR_XML_PRASE_FAILURE,path);
                    return false;
                }

                try
                {
                    // The Users group is resolved from its well-known SID, so the account name
                    // matches the system language.
                    NTAccount userAccount = (NTAccount)(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)));
                    FileUtil.AddFileSecurity(path, userAccount.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                }
                catch (Exception ex)
                {
                    // The message joins the localized text, the HRESULT of the caught exception
                    // and its message.
                    errorMsg = string.Format("{0}\nHRESULT: {1}.{2}", string.Format(Resources.ERROR_SET_PERMISSIONS_FAILED, path), Marshal.GetHRForException(ex), ex.Message);
                    return false;
                }
            }

            if (!XmlUtil.LoadAppXml(path, ref _appInfo))
            {
                errorMsg = String.Format(Resources.ERROR_XML_PRASE_FAILURE, path);
                return false;
            }
            // Any result other than -1 ends the check with no update, and the component manifest
            // is never downloaded.
            if(FileUtil.CompareFullVersion(version, _appInfo.appVersion) != -1)
            {
                _hasUpdate = false;
                return true;
            }

            Component component = _appInfo.components.Find(x => x.id == CommonUtil.CurrentComponent);
            if(component == null)
            {
                _hasUpdate = false;
                return true;
            }
            // Reached only after both early exits, so the app version is stored only when the
            // component manifest is about to be checked.
            RegeditUtil.SetLastCheckVersion(_appInfo.appVersion);

            // The component manifest URL is built from the app manifest and the matched component.
            // It is saved in the same DIPUS folder, and GetMsiPackageDownloadUrl later reads both
            // files from there.
            url = CommonUtil.GetCheckComponentUpdateUrl(_appInfo, component);
            fileName = FileUtil.GetDownloadFileNameFromUrl(url);
            path = Path.Combine(folder, fileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            error = HttpUtil.DownloadFile(url, path);

            if (!string.IsNullOrEmpty(error))
            {
                errorMsg = error;
                return false;
            }
            if (File.Exists(path))
            {
                if (!HttpUtil.CheckHashForDownloadedFile(url, path))
                {
                    errorMsg = string.Format(Resources.ERROR_XML_PRASE_FAILURE,path);
                    return false;
                }

                try
                {
                    NTAccount userAccount = (NTAccount)(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)));
                    FileUtil.AddFileSecurity(path, userAccount.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                }
                catch (Exception ex)
                {
                    errorMsg = string.Format("{0}\nHRESULT: {1}. {2}", string.Format(Resources.ERROR_SET_PERMISSIONS_FAILED, path), Marshal.GetHRForException(ex), ex.Message);
                    return false;
                }
            }
            if (!XmlUtil.LoadXml(path, ref _componentInfo))
            {
                errorMsg = String.Format(Resources.ERROR_XML_PRASE_FAILURE, path);
                return false;
            }
            // Only a -1 result sets HasUpdate; any other result clears it.
            if (FileUtil.CompareFullVersion(version, _componentInfo.componentVersion) == -1)
            {
                _hasUpdate = true;
            }
            else
            {
                _hasUpdate = false;
            }
            return true;
        }

        /// <summary>
        /// Same flow and results as DoCheckForUpdate, but reuses cached manifests where possible.
        /// The app manifest is reused when it loads and is fewer than _appInfo.frequency whole days
        /// old. The component manifest is reused whenever it exists and loads, whatever its age.
        /// </summary>
        public bool DoCheckForUpdateLazy(ref string errorMsg)
        {
            string folder = CommonUtil.CreateDirectory(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CommonUtil.GetAppName()),DipusFolderName));
            string version = RegeditUtil.GetVersion();

            string url = CommonUtil.GetAppdownloadUrl();
            string fileName = FileUtil.GetDownloadFileNameFromUrl(url);
            string path = Path.Combine(folder, fileName);

            // for app xml's lazy checking 
            bool isDownload = true;
            if (File.Exists(path))
            { 
                bool loaded = XmlUtil.LoadAppXml(path, ref _appInfo);
                DateTime lastWriteTime = File.GetLastWriteTime(path);
                // TimeSpan.Days truncates, so a file written 2 days 23 hours ago counts as 2. With
                // a frequency of 3 it is reused; with a frequency of 0 or less it is always
                // downloaded again.
                int daysPass = (DateTime.Now - lastWriteTime).Days;
                // The frequency compared here is read from the cached file just loaded. If loading
                // failed, the download branch runs and replaces _appInfo.
                if (loaded && (daysPass < _appInfo.frequency))
                {
                    isDownload = false;
                }
            }
            if (isDownload)
            {
                // Resetting _appInfo drops anything a failed or stale load left in it before the
                // fresh file is parsed.
                _appInfo = new AppInfo();
                // File.Delete does not throw for a missing file, so this also runs on the first
                // check; the folder was already created above.
                File.Delete(path);
                var error = HttpUtil.DownloadFile(url, path);
                if (!string.IsNullOrEmpty(error))
                {
                    errorMsg = error;
                    return false;
                }

                if (File.Exists(path))
                {
                    if (!HttpUtil.CheckHashForDownloadedFile(url, path))
                    {
                        errorMsg = string.Format(Resources.ERROR_XML_PRASE_FAILURE, path);
                        return false;
                    }

                    try
                    {
                        NTAccount userAccount = (NTAccount)(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)));
                        FileUtil.AddFileSecurity(path, userAccount.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                    }
                    catch (Exception ex)
                    {
                        errorMsg = string.Format("{0}\nHRESULT: {1}.{2}", string.Format(Resources.ERROR_SET_PERMISSIONS_FAILED, path), Marshal.GetHRForException(ex), ex.Message);
                        return false;
                    }
                }

                if (!XmlUtil.LoadAppXml(path, ref _appInfo))
                {
                    errorMsg = String.Format(Resources.ERROR_XML_PRASE_FAILURE, path);
                    return false;
                }
            }
            if (FileUtil.CompareFullVersion(version, _appInfo.appVersion) != -1)
            {
                _hasUpdate = false;
                return true;
            }

            Component component = _appInfo.components.Find(x => x.id == CommonUtil.CurrentComponent);
            if (component == null)
            {
                _hasUpdate = false;
                return true;
            }
            // As in DoCheckForUpdate, the version is stored only when the component step is
            // reached, even if the app manifest came from cache.
            RegeditUtil.SetLastCheckVersion(_appInfo.appVersion);

            // for component xml's lazy checking
            url = CommonUtil.GetCheckComponentUpdateUrl(_appInfo, component);
            fileName = FileUtil.GetDownloadFileNameFromUrl(url);
            path = Path.Combine(folder, fileName);
            bool needDownload = true;
            // There is no age test here: a component manifest that is cached and parses is used
            // for every later lazy check.
            if (File.Exists(path))
            {
                if (XmlUtil.LoadXml(path, ref _componentInfo))
                {
                    needDownload = false;
                }
            }
            if (needDownload)
            {
                // Resetting _componentInfo drops anything a partial parse of an unreadable cached
                // file left in it before the fresh load.
                _componentInfo = new ComponentInfo();
                File.Delete(path);

                var error = HttpUtil.DownloadFile(url, path);
                if (!string.IsNullOrEmpty(error))
                {
                    errorMsg = error;
                    return false;
                }
                if (File.Exists(path))
                {
                    if (!HttpUtil.CheckHashForDownloadedFile(url, path))
                    {
                        errorMsg = string.Format(Resources.ERROR_XML_PRASE_FAILURE, path);
                        return false;
                    }

                    try
                    {
                        NTAccount userAccount = (NTAccount)(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)));
                        FileUtil.AddFileSecurity(path, userAccount.ToString(), FileSystemRights.FullControl, AccessControlType.Allow);
                    }
                    catch (Exception ex)
                    {
                        errorMsg = string.Format("{0}\nHRESULT: {1}. {2}", string.Format(Resources.ERROR_SET_PERMISSIONS_FAILED, path), Marshal.GetHRForException(ex), ex.Message);
                        return false;
                    }
                }

                if (!XmlUtil.LoadXml(path, ref _componentInfo))
                {
                    errorMsg = String.Format(Resources.ERROR_XML_PRASE_FAILURE, path);
                    return false;
                }
            }
            if (FileUtil.CompareFullVersion(version, _componentInfo.componentVersion) == -1)
            {
                _hasUpdate = true;
            }
            else
            {
                _hasUpdate = false;
            }
            return true;
        }

        /// <summary>
        /// Relaunches the updater elevated in /update mode from a temp copy. The executable, its
        /// config file and the satellite resource DLL for the installed UI language are copied from
        /// the install folder into a temp folder named after the executable. Then the copy is
        /// started with the runas verb. The method returns once the process starts and does not
        /// wait for it.
        /// </summary>
        public void RunAdminForUpdate()
        {
            string folder = RegeditUtil.GetInstallFolder();
            string lcid = RegeditUtil.GetQuavoTorInstalledUILangSpecName();
            try
            {
                string tempExePath = CommonUtil.CreateDirectory(System.IO.Path.Combine(Path.GetTempPath(), CommonUtil.DormeTixExeName));
                // Resources go into a subfolder named by the language value, the same layout as in
                // the install folder, so the copied executable can find its localized strings.
                string tempConfigFile = CommonUtil.CreateDirectory(System.IO.Path.Combine(tempExePath, lcid));
                // Overwrite is true, so files left by an earlier run are replaced.
                File.Copy(System.IO.Path.Combine(folder, FileUtil.MakeExeFileName(CommonUtil.DormeTixExeName)), System.IO.Path.Combine(tempExePath, FileUtil.MakeExeFileName(CommonUtil.DormeTixExeName)), true);
                File.Copy(System.IO.Path.Combine(folder, FileUtil.MakeConfigFileName(CommonUtil.DormeTixExeName)), System.IO.Path.Combine(tempExePath, FileUtil.MakeConfigFileName(CommonUtil.DormeTixExeName)), true);
                File.Copy(System.IO.Path.Combine(System.IO.Path.Combine(folder, lcid), FileUtil.MakeResourcesDllName(CommonUtil.DormeTixExeName)), System.IO.Path.Combine(tempConfigFile, FileUtil.MakeResourcesDllName(CommonUtil.DormeTixExeName)), true);
               
                // Restart program and run as admin
                var exeName = System.IO.Path.Combine(tempExePath, FileUtil.MakeExeFileName(CommonUtil.DormeTixExeName));
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = exeName,
                    Arguments = "/update",
                    Verb = "runas",
                };
                Process p = new Process();
                p.StartInfo = startInfo;
                p.Start();
            }
            catch (Exception ex)
            {
                // A Win32Exception with exactly this HResult ends the method quietly. Any other
                // exception is rethrown to WorkThread, whose catch shows it because Update is set.
                if (ex is System.ComponentModel.Win32Exception && ex.HResult == -2147467259)
                {
                    return;
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Runs the download, optional uninstall and install on a background thread while the
        /// progress dialog is shown modally on the calling thread. The worker closes the dialog
        /// when done, so ShowDialog returns only after the worker has written downloadFail,
        /// uninstallError and installError. A download failure returns false without a message. An
        /// uninstall failure, or any install result other than NoError or Reboot, returns false
        /// with one. On success the installed program is started.
        /// </summary>
        public bool DoUpdate(string packageUrl, ref string errorMsg)
        {
            DownloadProgressDialog progressDialog = new DownloadProgressDialog();
            bool downloadFail = false;
            InstallErrorHandle installError = InstallErrorHandle.NoError;
            InstallErrorHandle uninstallError = InstallErrorHandle.NoError;

            Thread downloadThread = new Thread(delegate ()
            {
                string folder = CommonUtil.CreateDirectory(System.IO.Path.Combine(Path.GetTempPath(), CommonUtil.DormeTixExeName));
                string installerPath = System.IO.Path.Combine(folder,FileUtil.GetDownloadFileNameFromUrl(packageUrl));
                if(progressDialog.DownloadFile(packageUrl, installerPath))
                {
                    // Uninstall runs only when the component manifest lists exactly one package
                    // carrying the Uninstall option. A missing product code counts as an uninstall
                    // failure and skips installation.
                    if (GetMsiPackageUninstall())
                    {
                        progressDialog.SetMarquee(Resources.UNINSTALLING_QUAVOTOR);
                        string productCode = RegeditUtil.GetWzProductCode();
                        if (!string.IsNullOrEmpty(productCode))
                        {
                            uninstallError = Uninstall(productCode);
                        }
                        else
                        {
                            uninstallError = InstallErrorHandle.UnknowError;
                        }
                    }
                    // Installation is attempted only if no uninstall was needed or the uninstall
                    // succeeded.
                    if (uninstallError == InstallErrorHandle.NoError)
                    {
                        progressDialog.SetMarquee(Resources.INSTALLING_QUAVOTOR);
                        installError = InstallMsi(installerPath);
                    }
                }
                else
                {
                    downloadFail = true;
                }
                // The downloaded installer is deleted whether or not installation succeeded.
                if(File.Exists(installerPath))
                {
                    File.Delete(installerPath);
                }
                // Invoke moves the close onto the dialog's UI thread, since WPF windows cannot be
                // touched from this worker thread.
                progressDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    progressDialog.DownloadFail = downloadFail;
                    progressDialog.Close();
                })
                );
            });
            downloadThread.Priority = ThreadPriority.BelowNormal;
            // As a background thread, it does not on its own keep the process alive.
            downloadThread.IsBackground = true;
            downloadThread.Start();

            progressDialog.ShowDialog();

            if (downloadFail)
            {
                return false;
            }
            if (uninstallError != InstallErrorHandle.NoError)
            {
                errorMsg = Resources.UNINSTALL_FAILED;
                return false;
            }
            // Reboot counts as success, so an install that needs a reboot still starts the program
            // below.
            if ((installError != InstallErrorHandle.NoError) && (installError != InstallErrorHandle.Reboot))
            {

                // If the resource text ends with a period, TrimEnd drops it before the captured
                // installer message is appended after a colon. Without a captured message, the
                // plain resource text is used.
                errorMsg = string.IsNullOrEmpty(_installErrorMsg) ? Resources.INSTALL_FAILED : (Resources.INSTALL_FAILED.TrimEnd('.') + ": " + _installErrorMsg);
                return false;
            }

            // The executable path is looked up only after installation has finished.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = RegeditUtil.GetQuavoTorExecutePath(),
                Arguments = "",
            };
            System.Diagnostics.Process.Start(startInfo);

            return true;
        }

        /// <summary>
        /// Builds the package URL from _componentInfo when it lists exactly one package. Otherwise
        /// it reloads both cached manifests from the DIPUS folder, each only after its hash check
        /// passes, and uses the first package. Returns an empty string on a failed hash check or
        /// any exception; WorkThread treats an empty string as nothing to install.
        /// </summary>
        public string GetMsiPackageDownloadUrl()
        {
            if((_componentInfo.packages != null) && (_componentInfo.packages.Count == 1))
            {
                return CommonUtil.GetDownloadPackageUrl(_componentInfo.pkgBasePath, _componentInfo.packages[0]);
            }
            else
            {
                try
                {
                    string folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CommonUtil.GetAppName()),DipusFolderName);
                    string fileName = FileUtil.GetDownloadFileNameFromUrl(CommonUtil.GetAppdownloadUrl());
                    if (!HttpUtil.CheckHashForDownloadedFile(CommonUtil.GetAppdownloadUrl(), Path.Combine(folder, fileName)))
                    {
                        return string.Empty;
                    }
                    // The load results are ignored; the following steps use whatever the loaders
                    // left, and any exception falls to the catch.
                    XmlUtil.LoadAppXml(Path.Combine(folder, fileName), ref _appInfo);

                    Component component = _appInfo.components.Find(x => x.id == CommonUtil.CurrentComponent);
                    fileName = FileUtil.GetDownloadFileNameFromUrl(CommonUtil.GetCheckComponentUpdateUrl(_appInfo, component));
                    if (!HttpUtil.CheckHashForDownloadedFile(CommonUtil.GetCheckComponentUpdateUrl(_appInfo, component), Path.Combine(folder, fileName)))
                    {
                        return string.Empty;
                    }
                    XmlUtil.LoadXml(Path.Combine(folder, fileName), ref _componentInfo);
                    // A null or empty package list throws here, which ends in the catch and an
                    // empty string.
                    return CommonUtil.GetDownloadPackageUrl(_componentInfo.pkgBasePath, _componentInfo.packages[0]);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// True only when there is exactly one package and its option list contains Uninstall; a
        /// null package list gives false.
        /// </summary>
        private bool GetMsiPackageUninstall()
        {
            return (_componentInfo.packages != null) && (_componentInfo.packages.Count == 1) && (_componentInfo.packages[0].optionList.Contains(PackageOptions.Uninstall));
        }

        #region MsiOperation
        /// <summary>
        /// Uninstalls the product by running msiexec silently with the runas verb, waiting for it
        /// to exit and mapping its exit code through TransferInstallError. A code that is not a
        /// valid GUID, or any exception while starting or waiting, yields UnknowError.
        /// </summary>
        public InstallErrorHandle Uninstall(string guid)
        {
            try
            {
                Guid productCode;
                if (!Guid.TryParse(guid, out productCode))
                {
                    return InstallErrorHandle.UnknowError;
                }
                Process myProcess = new Process();
                myProcess.StartInfo.FileName = "msiexec.exe"; 
                // The "B" format writes the GUID in braces with hyphens; /qn runs msiexec without
                // any UI.
                myProcess.StartInfo.Arguments = "/x " + productCode.ToString("B") + " /qn"; //silent mode
                myProcess.StartInfo.Verb = "runas";
                myProcess.Start();
                myProcess.WaitForExit();

                return TransferInstallError(myProcess.ExitCode);
            }
            catch
            {
                return InstallErrorHandle.UnknowError;
            }
        }

        /// <summary>
        /// Installs the MSI at msiPath inside this process and writes a verbose log to the temp
        /// folder. The installer's own UI is switched off, and MsiProgressHandler receives fatal,
        /// error, warning and user messages. The return code of MsiInstallProduct is mapped through
        /// TransferInstallError; any exception yields UnknowError.
        /// </summary>
        public InstallErrorHandle InstallMsi(string msiPath)
        {
            InstallErrorHandle result = InstallErrorHandle.NoError;
            NativeMethods.MsiInstallUIHandler installHandle = null;
            // The delegate is kept in a local so that GC.KeepAlive in the finally block keeps it
            // reachable while native code may call it; otherwise the collector could free it
            // during the install.
            NativeMethods.MsiInstallUIHandler progressHandler = MsiProgressHandler;
            NativeMethods.INSTALLUILEVEL internalUI = NativeMethods.INSTALLUILEVEL.INSTALLUILEVEL_DEFAULT;
            try
            {
                string folder = CommonUtil.CreateDirectory(System.IO.Path.Combine(Path.GetTempPath(), CommonUtil.DormeTixExeName));
                string log = System.IO.Path.Combine(folder, FileUtil.MakeLogFileName(CommonUtil.DormeTixExeName));

                NativeMethods.MsiEnableLog(NativeMethods.INSTALLOGMODE.INSTALLLOGMODE_VERBOSE, log, 0);
                // MsiSetInternalUI returns the previous level, which the finally block restores.
                internalUI = NativeMethods.MsiSetInternalUI(NativeMethods.INSTALLUILEVEL.INSTALLUILEVEL_NONE, IntPtr.Zero);
                // MsiSetExternalUI returns the previous handler, which the finally block restores.
                installHandle = NativeMethods.MsiSetExternalUI(progressHandler, NativeMethods.INSTALLOGMODE.INSTALLLOGMODE_FATALEXIT | NativeMethods.INSTALLOGMODE.INSTALLLOGMODE_ERROR | NativeMethods.INSTALLOGMODE.INSTALLLOGMODE_WARNING | NativeMethods.INSTALLOGMODE.INSTALLLOGMODE_USER, IntPtr.Zero);  // set progress

                //run the installation
                string msiProperty = String.Empty;
                // An empty property string passes no extra properties to the install.
                int iRetVal = NativeMethods.MsiInstallProduct(msiPath, msiProperty);

                result = TransferInstallError(iRetVal);
            }
            catch (Exception)
            {
                result = InstallErrorHandle.UnknowError;
            }
            finally
            {
                // Restoring runs even after an exception. If the try failed before these calls,
                // internalUI is still the default level and installHandle is still null.
                NativeMethods.MsiSetInternalUI(internalUI, IntPtr.Zero);
                NativeMethods.MsiSetExternalUI(installHandle, NativeMethods.INSTALLOGMODE.INSTALLLOGMODE_NONE, IntPtr.Zero);
                GC.KeepAlive(progressHandler);
            }

            return result;
        }

        /// <summary>
        /// Maps a Windows Installer return code to InstallErrorHandle and is used both for msiexec
        /// exit codes and for MsiInstallProduct results. 0 becomes NoError, the two reboot codes
        /// become Reboot, and codes not listed become UnknowError.
        /// </summary>
        private InstallErrorHandle TransferInstallError(int error)
        {
            if (error == 0)
            {
                return InstallErrorHandle.NoError;
            }
            else if ((error == NativeMethods.ERROR_SUCCESS_REBOOT_REQUIRED) || (error == NativeMethods.ERROR_SUCCESS_REBOOT_INITIATED))
            {
                return InstallErrorHandle.Reboot;
            }
            else if (error == NativeMethods.ERROR_INSTALL_USEREXIT)
            {
                return InstallErrorHandle.Cancelled;
            }
            else if (error == NativeMethods.ERROR_INSTALL_ALREADY_RUNNING)
            {
                return InstallErrorHandle.OtherInstalling;
            }
            else if (error == NativeMethods.ERROR_INSTALL_FAILURE)
            {
                return InstallErrorHandle.Failure;
            }
            else if (error == NativeMethods.ERROR_PRODUCT_VERSION)
            {
                return InstallErrorHandle.OtherInstalling;  // the same version product exists
            }
            else
            {
                return InstallErrorHandle.UnknowError;
            }
        }

        /// <summary>
        /// Callback that InstallMsi registers for installer messages. The message type is in the
        /// high byte, so the low 24 bits, which carry other flags, are masked off before matching.
        /// Fatal, error and warning texts overwrite _installErrorMsg and return 1, so after an
        /// install it holds the last such text. Every other type returns 0.
        /// </summary>
        private int MsiProgressHandler(IntPtr context, uint messageType, string message)
        {
            switch ((NativeMethods.INSTALLMESSAGE)(0xFF000000 & messageType))   //need quite the high byte for the type
            {
                case NativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_FATALEXIT:
                    {
                        _installErrorMsg = message;
                        return 1;
                    }
                case NativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_ERROR:
                    {
                        _installErrorMsg = message;  // an error
                        return 1;
                    }
                case NativeMethods.INSTALLMESSAGE.INSTALLMESSAGE_WARNING:
                    {
                        _installErrorMsg = message;
                        return 1;    
                    }
                default:
                    {
                        return 0;
                    }
            }
        }
        #endregion
    }
}
