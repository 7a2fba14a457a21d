/*
 * Runs one configured background file tool: it loads the tool's settings, checks that the cloud
 * accounts and destination it needs are reachable, scans the source folder into an item list, and
 * then either raises a notification or, for automated tools, launches an external executable that
 * deletes or organizes the files directly. Construction fills _configData and opens a per-tool
 * registry subkey under HKEY_CURRENT_USER. That subkey backs the statistics manager and holds the
 * commands a notification launches. Run drives the scan and writes the found items to a temporary
 * JSON list file. ShowActions takes a '&'-prefixed path to such a file, shows the action window
 * over it and writes changes back. The static _showNoFile flag is shared by all instances and
 * marks a manual run: it decides whether "nothing found" and sign-in notices appear and how usage
 * events are labelled.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;
using GalroVel.DAL;
using GalroVel.Plugins;
using GalroVel.Controls;
using GalroVel.Notifications;
using GalroVel.CommonUtils;
using GalroVel.WzUtils;
using BGTOption = GalroVel.BGTFilter;
using GalroVel.Plugins.UI;
using GalroVel.ViewModel;
using GalroVel.Properties;
using GalroVel.Model;

namespace GalroVel
{
    [DebuggerDisplay("{GetName()}, {GetGuid()}")]
    public class GalroVelEx : IGalroVelBase, IGalroVelInfo
    {
        /// <summary>
        /// Holds all of the tool's settings; nearly every getter reads straight from it,
        /// SetConfigData replaces it wholesale and SaveXML writes it out.
        /// </summary>
        protected BGToolConfigData _configData;
        /// <summary>
        /// Folder the scan runs over. LoadConfig sets it from the configuration's Folder, and
        /// CurrentFolder builds it lazily from the first configured folder when it is still null;
        /// RunTool and the message builders read the counted file totals from it after analysis.
        /// </summary>
        protected BaseBGTFolder _currentFolder;
        /// <summary>
        /// Per-tool registry subkey opened by InitRootKey; the statistics manager is built on it
        /// and the Get*Command helpers write notification commands into it. Deinit only drops the
        /// reference.
        /// </summary>
        protected RegistryKey _rootKey;
        /// <summary>
        /// Parent path of every tool's subkey under the current user; the command helpers return
        /// this path plus the braced GUID, the same key InitRootKey opens.
        /// </summary>
        private readonly string BaseRegKey = @"Software\QuavoTor Computing\QuavoTor\BGTools";

        /// <summary>
        /// Path of the JSON list file ShowActions works on, taken from its argument without the
        /// leading '&amp;'.
        /// </summary>
        private string _tmpSourceFile = string.Empty;

        /// <summary>
        /// Temporary file created by ShowActions holding the combined free space of the listed
        /// locations; exposed through GetSessionDataPath while the action window is open and
        /// deleted after it closes.
        /// </summary>
        private string _sessionDataPath = string.Empty;

        private StatisticsManager _statisticsManager;

        /// <summary>
        /// Static, so shared by every instance. When true the run is logged as manual, "no files
        /// found" notices are shown, the five-second wait in RunTool is skipped, and sign-in or
        /// missing-folder notices appear even for automated tools.
        /// </summary>
        public static bool _showNoFile = false;

        /// <summary>
        /// Loads nothing and leaves initOK false, so Init reports failure unless a caller sets it.
        /// </summary>
        public GalroVelEx()
        {
        }

        /// <summary>
        /// Identifies the tool by GUID, then loads its configuration, opens its registry subkey and
        /// creates the statistics manager; the &amp;&amp; chain stops at the first failing step,
        /// and initOK records whether all three succeeded.
        /// </summary>
        public GalroVelEx(Guid guid)
        {
            _configData.GUID = guid;
            initOK = LoadConfig() && InitRootKey() && InitManagers();
        }

        /// <summary>
        /// Identifies the tool by its configuration file name. The sentinel name compared below
        /// builds a new custom tool in memory and reports success without loading a file, opening a
        /// registry key or creating a statistics manager; any other name goes through the same load
        /// chain as the GUID constructor.
        /// </summary>
        public GalroVelEx(string bgtFilename)
        {
            if (bgtFilename == "{00000000-0000-0000-0000-000000000000}")
            {
                InitNewTool();
                initOK = true;
                return;
            }

            _configData.BgtFileName = bgtFilename;
            initOK = LoadConfig() && InitRootKey() && InitManagers();
        }

        /// <summary>
        /// Outcome of construction; InitOK and Init both just return it, and its public setter lets
        /// callers overwrite it.
        /// </summary>
        public bool initOK
        {
            get;
            set;
        }
        public bool InitOK()
        {
            return this.initOK;
        }

        public bool IsCanned()
        {
            return _configData.Class == BGTClass.Canned;
        }

        /// <summary>
        /// Opens the tool's subkey named by the braced GUID, creating it when missing. InitManagers
        /// calls this again, and the null check makes that second call reuse the key already open;
        /// it returns false only when no key could be obtained.
        /// </summary>
        private bool InitRootKey()
        {
            if (_rootKey == null)
            {
                string strGuid = "{" + GetGuid().ToString() + "}";
                _rootKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BaseRegKey + "\\" + strGuid);
            }
            return _rootKey != null;
        }

        /// <summary>
        /// Fills defaults for a user-created tool: a fresh GUID that doubles as the file name,
        /// custom type and class, cleaner category, empty display name and description, no
        /// recursion, and property flags that require the pro tier and let the user edit filters,
        /// name, description and source folders. Nothing is saved here.
        /// </summary>
        private void InitNewTool()
        {
            _configData.GUID = Guid.NewGuid();
            _configData.BgtFileName = _configData.GUID.ToString();
            _configData.ToolType = BGToolType.Custom;
            _configData.Class = BGTClass.Custom;
            _configData.UICategory = BGTUICategory.Cleaner;
            _configData.InternalName = "WzBGTcstm";
            _configData.FolderDisplayName = "WzBGTcstm";
            _configData.ToolDisplayName = "";
            _configData.Description = "";
            _configData.ConfigLocked = false;
            _configData.Locked = false;
            _configData.Recurse = false;
            _configData.Properties = GalroVelProps.BGToolProps.RequiresPro |
                GalroVelProps.BGToolProps.SupportsDateFilter |
                GalroVelProps.BGToolProps.SupportsFileNameFilter |
                GalroVelProps.BGToolProps.UserModifiableDateFilter |
                GalroVelProps.BGToolProps.UserModifiableFileNameFilter |
                GalroVelProps.BGToolProps.UserModifiableToolName |
                GalroVelProps.BGToolProps.UserModifiableDescription |
                GalroVelProps.BGToolProps.UserModifiableSourceFolders;
        }

        /// <summary>
        /// Creates the statistics manager on the registry key. It returns false when the key cannot
        /// be opened and also when a manager already exists, so a repeat call reports failure
        /// rather than replacing the manager.
        /// </summary>
        private bool InitManagers()
        {
            if (InitRootKey() && _statisticsManager == null)
            {
                _statisticsManager = new StatisticsManager(_rootKey);
                return _statisticsManager != null;
            }
            return false;
        }

        /// <summary>
        /// Does no work of its own; construction already ran the initialisation and this returns
        /// its result.
        /// </summary>
        public bool Init()
        {
            return initOK;
        }

        /// <summary>
        /// After this, the statistics methods return false or do nothing, because each one checks
        /// the manager for null.
        /// </summary>
        public void Deinit()
        {
            _rootKey = null;
            _statisticsManager = null;
        }

        /// <summary>
        /// The numeric ID is the ToolType enum value, which RunToolWithNotification also writes
        /// into the JSON as toolType.
        /// </summary>
        public int GetID()
        {
            return (int)_configData.ToolType;
        }

        public Guid GetGuid()
        {
            return _configData.GUID;
        }

        public string GetInternalName()
        {
            return _configData.InternalName;
        }

        public string GetToolDisplayName()
        {
            return _configData.ToolDisplayName;
        }

        public string GetDescription()
        {
            return _configData.Description;
        }

        public bool RequiresPro()
        {
            return _configData.RequiresPro;
        }

        public bool SupportsDateFilter()
        {
            return _configData.SupportsDateFilter;
        }

        public bool SupportsFileNameFilter()
        {
            return _configData.SupportsFileNameFilter;
        }

        public bool SupportsExcludedFolders()
        {
            return _configData.SupportsExcludedFolders;
        }

        public bool UserModifiableDateFilter()
        {
            return _configData.UserModifiableDateFilter;
        }

        public bool UserModifiableFileNameFilter()
        {
            return _configData.UserModifiableFileNameFilter;
        }

        public bool IsConfigLocked()
        {
            return _configData.ConfigLocked;
        }

        public bool IsLocked()
        {
            return _configData.Locked;
        }

        /// <summary>
        /// Builds and shows a notification keyed by the tool's GUID, with the window title, the
        /// given texts and an optional command line. The statistics manager records a notification
        /// start only when noFile is false; "nothing found" and automate-finished notices pass
        /// noFile true and are not recorded.
        /// </summary>
        private void SetNotificationData(INotificationCallback notificationCallback, string summary, string detail, string commandLine, bool noFile = false, bool actionFinish = false)
        {
            NotificationData notificationData = new NotificationData();
            notificationData.Title = GetWindowTitle();
            notificationData.Summary = summary;
            notificationData.Detail = detail;
            notificationData.CommandLine = commandLine;
            notificationData.NoFile = noFile;
            notificationData.ActionFinish = actionFinish;
            notificationCallback.SetNotificationData(notificationData);
            if (_statisticsManager != null && !noFile)
            {
                _statisticsManager.SetStartShowNotification();
            }
            notificationCallback.ShowNotification(GetGuid().ToString());
        }

        /// <summary>
        /// Performs one run. It first checks prerequisites in order: source cloud sign-in for cloud
        /// and organizer tools, every cloud folder for deduplicators, then the destination folder.
        /// A failed check may show a notice and returns true without scanning. After the scan it
        /// returns false when nothing was found; otherwise it returns the result of the automated
        /// or notification path.
        /// </summary>
        private bool RunTool()
        {
            // The start time is taken before the checks, so the elapsed time stored later covers
            // the checks plus the analysis.
            var runToolStartTime = DateTime.Now;
            INotificationCallback notificationCallback = NotificationHandler.GetNotificationCallBack();
            // check cloud folder
            if (_configData.ToolType == BGToolType.CustomCloud || _configData.ToolType == BGToolType.Organizer)
            {
                // Only cloud folders are checked; a local folder on these tool types goes straight
                // on to the next check.
                BGTCloudFolder cloudFolder = CurrentFolder as BGTCloudFolder;
                if (cloudFolder != null)
                {
                    ICustomCloud bgtCloud = Utils.GetWzBGTcustomcloud(cloudFolder.Spid, cloudFolder.AuthId);
                    if (!bgtCloud.IsAuthorized2())
                    {
                        // Notices appear for manual runs or for tools not set to automate; a
                        // scheduled automated run ends here without a notice.
                        if (_showNoFile || !_configData.Automate)
                        {
                            SetNotificationData(notificationCallback, GetNotificationNoFileSummaryMsg(), GetNotificationSignInCloudMsg(cloudFolder.NickName), GetSignInCloudCommand(_configData.BgtFileName));
                        }
                        return true;
                    }
                }
            }

            if (_configData.ToolType == BGToolType.Deduper)
            {
                string nolistcloudfolder = string.Empty;
                // Deduplicator tools require CurrentFolder to be a BGTVirtualDeduplicatorFolder;
                // the out string fills in the sign-in message.
                if (!(CurrentFolder as BGTVirtualDeduplicatorFolder).AllCloudFoldersAuthorized(_configData, out nolistcloudfolder))
                {
                    if (_showNoFile || !_configData.Automate)
                    {
                        SetNotificationData(notificationCallback, GetNotificationNoFileSummaryMsg(), GetNotificationSignInCloudMsg(nolistcloudfolder), GetSignInCloudCommand(_configData.BgtFileName));
                    }
                    return true;
                }
            }

            // Check dest folder.
            if (_configData.DestFolder != null)
            {
                CustomFolder dest = _configData.DestFolder.customFolder;
                // Only the last path segment goes to the cloud existence check, together with the
                // item and parent IDs.
                string tempFileName = Path.GetFileName(dest.FullPath);
                if (_configData.DestFolder.isCloudFolder)
                {
                    ICustomCloud bgtCloud = Utils.GetWzBGTcustomcloud(_configData.DestFolder.customFolder.Spid, _configData.DestFolder.customFolder.AuthId);
                    if (!bgtCloud.IsAuthorized2())
                    {
                        if (_showNoFile || !_configData.Automate)
                        {
                            SetNotificationData(notificationCallback, GetNotificationNoFileSummaryMsg(), GetNotificationSignInCloudMsg(_configData.DestFolder.customFolder.NickName), GetSignInCloudCommand(_configData.BgtFileName));
                        }
                        return true;
                    }
                    if (!bgtCloud.IsCloudItemExists(dest.ItemId, dest.ParentId, tempFileName, true))
                    {
                        if (_showNoFile || !_configData.Automate)
                        {
                            SetNotificationData(notificationCallback, GetNotificationFolderNotFoundSummaryMsg(), GetGetNotificationSelectPickerMsg(dest.FullPath), GetSelectPickerCommand(_configData.BgtFileName));
                        }
                        return true;
                    }
                }
                else
                {
                    if (!Directory.Exists(dest.FullPath))
                    {
                        if (_showNoFile || !_configData.Automate)
                        {
                            SetNotificationData(notificationCallback, GetNotificationFolderNotFoundSummaryMsg(), GetGetNotificationSelectPickerMsg(dest.FullPath), GetSelectPickerCommand(_configData.BgtFileName));
                        }
                        return true;
                    }
                }
            }

            ItemList items;
            // The native managers are created just before analysis and released right after it;
            // the manager handle is published in Utils.S4delManagerForAnalysis for the duration of
            // the scan.
            Utils.S4delManagerForAnalysis = NativeMethods.CreateS4DELManager();
            NativeMethods.InitS4DELManager(Utils.S4delManagerForAnalysis);
            NativeMethods.InitDIRXManager();
            items = AnalysisPhase();
            NativeMethods.DeleteS4DELManager(Utils.S4delManagerForAnalysis);
            NativeMethods.UnInitDIRXManager();
            if (_statisticsManager != null)
            {
                _statisticsManager.SetLastRunTime(runToolStartTime);
                _statisticsManager.SetElapsedTime(DateTime.Now - runToolStartTime);
            }
            // A run counts as empty when the list has no items or the folder reports no included
            // files. The run is still logged, and deduplicator tools log a count of zero.
            if (items.Empty || _currentFolder.GetContainFileCount(true) == 0)
            {
                if (this.GetToolUICategory() == BGTUICategory.Deduplicator) 
                {
                    this.LogFinderRunEvent(0);
                }
                else 
                {
                    // The location is logged as cloud for CustomCloud and ZenlaRoFolder types and
                    // as local for every other type.
                    this.LogBgtoolRunEvent(_configData.GUID, _configData.InternalName, ((_configData.ToolType == BGToolType.CustomCloud) || (_configData.ToolType == BGToolType.ZenlaRoFolder)) ? false : true, _showNoFile);
                }
                // Scheduled runs wait five seconds before reaching the no-file notice, and that
                // notice itself only shows on manual runs.
                if (!_showNoFile)
                {
                    Thread.Sleep(5000);
                }
                ShowNoFileFoundNotification(notificationCallback);
                return false;
            }

            // Automation needs an account that is not a standard account. If automation is set but
            // the account is standard, the flag is cleared and saved to the XML config, so later
            // runs go straight to notifications.
            if (_configData.Automate && !RegeditOperation.IsStdAccount())
            {
                return RunToolWithAutomate(items, notificationCallback);
            }
            else
            {
                if (_configData.Automate)
                {
                    _configData.Automate = false;
                    SetConfigData(_configData);
                    SaveXML();
                }
                return RunToolWithNotification(items, notificationCallback);
            }
        }

        /// <summary>
        /// Writes the item list plus notification metadata to a new temp JSON file, logs the run
        /// and shows a notification whose command line is the tool's registry key holding the
        /// action and disable commands. If the notification fails to show, the JSON file is
        /// deleted. It returns true either way.
        /// </summary>
        private bool RunToolWithNotification(ItemList items, INotificationCallback notificationCallback)
        {
            string tempFileName = Utils.GetTempFileName();
            NotificationData notificationData = new NotificationData();
            // GetNotificationCommand writes the registry commands as a side effect, so it has to
            // run before the notification is shown.
            notificationData.CommandLine = GetNotificationCommand(tempFileName);
            notificationData.Title = GetWindowTitle();
            notificationData.Summary = GetNotificationSummaryMsg();
            notificationData.Detail = GetNotificationDetailMsg();
            notificationData.FileName = tempFileName;

            items.notificationJsonData = new BGTNotificationJsonData();
            items.notificationJsonData.id = GetGuid().ToString();
            items.notificationJsonData.cmd = GetActionCommand(tempFileName);
            items.notificationJsonData.detail = notificationData.Detail;
            items.notificationJsonData.summary = notificationData.Summary;
            items.notificationJsonData.toolType = GetID();
            // The invariant culture keeps the timestamp format fixed regardless of the user's
            // locale.
            items.notificationJsonData.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            items.notificationJsonData.fileNumber = (int)_currentFolder.GetContainFileCount(true);
            // The ignored count is all files minus included files: 12 listed with 9 included gives
            // 3 ignored.
            items.notificationJsonData.ignoredFileNumber = (int)_currentFolder.GetContainFileCount(false) - items.notificationJsonData.fileNumber;

            Utils.CreateJsonTempFileWithFileList(items, tempFileName);
            if (this.GetToolUICategory() == BGTUICategory.Deduplicator) {
                this.LogFinderRunEvent(items.notificationJsonData.fileNumber);
            }
            else 
            {
                this.LogBgtoolRunEvent(_configData.GUID, _configData.InternalName, ((_configData.ToolType == BGToolType.CustomCloud) || (_configData.ToolType == BGToolType.ZenlaRoFolder)) ? false : true, _showNoFile);
            }
            notificationCallback.SetNotificationData(notificationData);
            if (_statisticsManager != null)
            {
                _statisticsManager.SetStartShowNotification();
            }
            if (!notificationCallback.ShowNotification(GetGuid().ToString()))
            {
                if (File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
            }
            return true;
        }

        /// <summary>
        /// Acts on the files without asking. Recycle bin, temporary and ZenlaRoFolder tools delete,
        /// and organizer tools organize; any other type deletes the temp file and returns false.
        /// The list is written to a temp JSON file, then an external executable is launched with a
        /// command built from the GUID, that file and a 30-minute timeout.
        /// </summary>
        private bool RunToolWithAutomate(ItemList items, INotificationCallback notificationCallback)
        {
            string tempFileName = Utils.GetTempFileName();

            WzBGTCommand commandDirection;
            switch (_configData.ToolType)
            {
                case BGToolType.RecycleBin:
                case BGToolType.Temporary:
                case BGToolType.ZenlaRoFolder:
                    // Items for which IsFileLocked returns true are dropped first. If none remain,
                    // no process starts and the no-file notice path runs instead.
                    FilterInvalidFiles(items);
                    if (Utils.GetFilesCountFromItemList(items) == 0)
                    {
                        File.Delete(tempFileName);
                        ShowNoFileFoundNotification(notificationCallback);
                        return false;
                    }
                    else
                    {
                        Utils.CreateJsonTempFileWithFileList(items, tempFileName);
                    }
                    commandDirection = WzBGTCommand.Delete;
                    break;
                case BGToolType.Organizer:
                    // Items whose hash is in the ignored list are dropped; FilterIgnoredFiles only
                    // does this for cloud folders.
                    FilterIgnoredFiles(items);
                    if (Utils.GetFilesCountFromItemList(items) == 0)
                    {
                        File.Delete(tempFileName);
                        ShowNoFileFoundNotification(notificationCallback);
                        return false;
                    }
                    foreach (Folder f in items.folders)
                    {
                        foreach (FileItem i in f.items)
                        {
                            if (i.created.HasValue)
                            {
                                // Creation times are treated as UTC and converted to local time
                                // before the list is written.
                                var date = DateTime.SpecifyKind(i.created.Value, DateTimeKind.Utc);
                                i.created = date.ToLocalTime();
                            }
                            string fullPath = Path.Combine(f.name, i.name);
                            // Items nested below the folder are collapsed to their first subfolder
                            // under it. For folder C:\A and item path C:\A\B\c.jpg, the combined
                            // path C:\A\c.jpg differs, so the split gives [B, c.jpg], name becomes
                            // B and path becomes C:\A\B.
                            if (!i.path.Equals(fullPath))
                            {
                                string[] temp = i.path.Substring(f.name.Length).Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                                i.name = temp[0];
                                i.path = Path.Combine(f.name, i.name);
                            }
                        }
                    }
                    Utils.CreateJsonTempFileWithFileList(items, tempFileName);
                    commandDirection = WzBGTCommand.Organize;
                    break;
                default:
                    File.Delete(tempFileName);
                    return false;
            }

            if (!string.IsNullOrEmpty(tempFileName))
            {
                // Any pending notification for this tool is revoked, and the registry command list
                // is emptied, so the key no longer holds commands from an earlier notification.
                notificationCallback.RevokeNotification(this.GetGuid().ToString());
                RegeditOperation.SetBGTComServer(_rootKey, new string[] { });
                string parameters = Utils.CreateWzBGTCommand(GetGuid(), tempFileName, string.Empty, string.Empty, 
                    commandDirection, 30, false); //30min for timeout.
                string wzPath = Utils.GetQuavoTorExecutePath();
                // A missing command or executable aborts the run: the list file is removed and
                // false is returned before any automate statistic is recorded.
                if (string.IsNullOrEmpty(parameters) || !File.Exists(wzPath))
                {
                    File.Delete(tempFileName);
                    return false;
                }
                // The automate count is recorded just before the process starts. Of the two
                // callbacks passed along, the first reads the result file to notify the user and
                // the second deletes the list file.
                TakeAutomateAction();
                Utils.StartProcessInfoAndWaiting(wzPath, parameters, () =>
                {
                    NotificationForAutomateOperationResult(tempFileName, notificationCallback);
                }, () =>
                {
                    DeletepFileList(tempFileName);
                });
            }
            return true;
        }

        /// <summary>
        /// Re-reads the list file and counts what was handled. For organizer tools it counts the
        /// items flagged with result, for recycle bin and temporary tools the items whose file no
        /// longer exists, and for other types every item. The spaceSaving text comes from the file.
        /// Nothing is shown when the count is zero or the file is missing.
        /// </summary>
        private void NotificationForAutomateOperationResult(string tempFileName, INotificationCallback notificationCallback)
        {
            int fileCount = 0;
            string spaceSaving = string.Empty;
            if (File.Exists(tempFileName))
            {
                ItemList lastItems = Utils.AnalysisJson(tempFileName);
                if (lastItems != null && lastItems.folders != null && lastItems.folders.Length > 0)
                {
                    foreach (Folder folder in lastItems.folders)
                    {
                        if (_configData.ToolType == BGToolType.Organizer)
                        {
                            FileItem[] shouldBeMovedItems = folder.items.Where((item) => { return item.result; }).ToArray();
                            fileCount += shouldBeMovedItems.Length;
                        }
                        else if (_configData.ToolType == BGToolType.RecycleBin
                            || _configData.ToolType == BGToolType.Temporary)
                        {
                            FileItem[] shouldBeRemovedItems = folder.items.Where((item) => { return !File.Exists(item.path); }).ToArray();
                            fileCount += shouldBeRemovedItems.Length;
                        }
                        else
                        {
                            fileCount += folder.items.Length;
                        }
                    }
                    spaceSaving = lastItems.spaceSaving;
                }
            }
            if (fileCount > 0)
            {
                SetNotificationData(notificationCallback, GetNotificationAutomateFinishSummaryMsg(), GetNotificationAutomateFinishDetailMsg(fileCount, spaceSaving), null, true, true);
            }
        }

        private void DeletepFileList(string tempFileName)
        {
            if (File.Exists(tempFileName))
            {
                File.Delete(tempFileName);
            }
        }
    
        /// <summary>
        /// Shows the no-files notice on manual runs only; passing noFile true keeps it out of the
        /// notification statistics.
        /// </summary>
        private void ShowNoFileFoundNotification(INotificationCallback notificationCallback)
        {
            if (_showNoFile)
            {
                SetNotificationData(notificationCallback, GetNotificationNoFileSummaryMsg(), GetNotificationNofileDetailMsg(), null, true);
            }
        }

        public virtual void SetConfigData(BGToolConfigData configData)
        {
            _configData = configData;
        }

        public virtual BGToolConfigData GetConfigData()
        {
            return _configData;
        }

        /// <summary>
        /// Persists the current configuration through Utils.SaveXML and returns its success flag.
        /// </summary>
        public virtual bool SaveXML()
        {
            return Utils.SaveXML(_configData);
        }
        /// <summary>
        /// Lists CurrentFolder with the preserved rule, passing in the ignored-file hashes, then
        /// copies the result into a new ItemList. The flat message box style is switched on only
        /// while the listing runs.
        /// </summary>
        protected virtual ItemList AnalysisPhase()
        {
            List<string> ignoredFiles = CurrentFolder.GetHashIgnoredFiles(_configData);
            FlatMessageBox.EnableFlatMessageBox = true;
            CurrentFolder.List(BGTListRule.preseved, _configData, ignoredFiles);
            ItemList items = new ItemList();
            CurrentFolder.GetFileListEx(ref items);
            FlatMessageBox.EnableFlatMessageBox = false;
            return items;
        }

        public bool Run()
        {
            return RunTool();
        }

        #region Account Related

        public bool ShowActions(string tmpFile, IntPtr parentWnd, bool isProOrEvalProPhaseOrEnterprise, string upgradeOrBuyUri)
        {
            TakeAction();
            bool result = false;
            // tmpFile must start with '&', and the rest is the path, so &C:\t\list.json gives
            // C:\t\list.json. Any other input returns false with no window, although TakeAction
            // has already been counted.
            if (!string.IsNullOrEmpty(tmpFile) && tmpFile.StartsWith("&"))
            {
                _tmpSourceFile = tmpFile.Substring(1); //skip the first char.                                
                if (!string.IsNullOrEmpty(_tmpSourceFile) && File.Exists(_tmpSourceFile))
                {
                    // The thread's UI culture is switched to the installed language ID, so the
                    // window's resources load in that language.
                    int uiLang = RegeditOperation.GetQuavoTorInstalledUILangID();
                    if (uiLang != Thread.CurrentThread.CurrentUICulture.LCID)
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiLang);
                    }
                    int processedFileNumber = 0;
                    ItemList currentItemList = Utils.AnalysisJson(_tmpSourceFile);
                    // The configuration is reloaded before the window opens, and the session file
                    // records the total free space of the listed locations.
                    LoadConfig();
                    _sessionDataPath = Utils.CreateSessionDataTempFile(GetToolFreeSpace(currentItemList));
                    // The file counts are captured before the window opens, so changes made in it
                    // can be detected afterwards.
                    int currentFileNumber = currentItemList.notificationJsonData.fileNumber;
                    int currentIgnoredFileNumber = currentItemList.notificationJsonData.ignoredFileNumber;
                    // The list file stays open with no sharing while the window is up, so no one
                    // else can open it. The stream closes before the file is rewritten below.
                    using (FileStream fileStream = new FileStream(_tmpSourceFile, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        BGTActionWindow window = new BGTActionWindow(parentWnd);
                        window.InitDataContext(this, currentItemList, processedFileNumber, isProOrEvalProPhaseOrEnterprise, upgradeOrBuyUri);
                        IntPtr ownerHandle = new WindowInteropHelper(window).Owner;
                        IntPtr foreHandle = Win32.GetForegroundWindow();
                        // When another window holds the foreground, this thread's input is briefly
                        // attached to that window's thread so that SetForegroundWindow, SetFocus
                        // and SetActiveWindow can move focus to the owner.
                        if (foreHandle != ownerHandle)
                        {
                            int foreGroundAppID = Win32.GetWindowThreadProcessId(foreHandle, IntPtr.Zero);
                            int currentAppID = Win32.GetCurrentThreadId();
                            Win32.AttachThreadInput(foreGroundAppID, currentAppID, true);
                            Win32.SetForegroundWindow(ownerHandle);
                            Win32.AttachThreadInput(foreGroundAppID, currentAppID, false);
                            Win32.SetFocus(ownerHandle);
                            Win32.SetActiveWindow(ownerHandle);
                        }
                        // UnprotectedCloud tools get a modeless window; all other types block here
                        // until the dialog closes.
                        if (GetBGToolType() == BGToolType.UnprotectedCloud)
                        {
                            window.Show();
                        }
                        else
                        {
                            window.ShowDialog();
                        }
                        processedFileNumber = (window.DataContext as BGTActionWindowViewModel).ProcessedFileNumber;
                    }
                    // The file is rewritten only when something was processed or either count
                    // changed; processed records whether any file was processed.
                    if (processedFileNumber > 0 || currentFileNumber != currentItemList.notificationJsonData.fileNumber 
                        || currentIgnoredFileNumber != currentItemList.notificationJsonData.ignoredFileNumber)
                    {
                        currentItemList.notificationJsonData.processed = processedFileNumber > 0;
                        currentItemList.notificationJsonData.processedFileNumber = processedFileNumber;
                        Utils.CreateJsonTempFileWithFileList(currentItemList, _tmpSourceFile);
                    }
                    File.Delete(_sessionDataPath);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false, with zero counts and DateTime.FromBinary(0), when no statistics manager
        /// exists. With setCapturedTime, the capture mark is set after the old time is read, so the
        /// caller receives the previous time.
        /// </summary>
        public bool GetStatistics(out int usedCount, out int dismissedCount, out DateTime time, bool setCapturedTime = false)
        {
            usedCount = 0;
            dismissedCount = 0;
            time = DateTime.FromBinary(0);
            if (_statisticsManager != null)
            {
                usedCount = _statisticsManager.GetUsedCount();
                dismissedCount = _statisticsManager.GetDismissedCount();
                time = _statisticsManager.GetCapturedTime();
                if (setCapturedTime)
                {
                    _statisticsManager.SetCaptured();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when there is no statistics manager to reset.
        /// </summary>
        public bool ResetStatistics()
        {
            if (_statisticsManager != null)
            {
                _statisticsManager.ResetStatistics();
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when the tool's filters include a file date filter.
        /// </summary>
        public virtual bool UsesLastAccessTimestamp()
        {
            var options = Utils.GetBGTFilters(_configData);
            return options.Contains(BGTFilterType.FileDate);
        }
        public virtual void TakeAction()
        {
            if (_statisticsManager != null)
            {
                _statisticsManager.TakeAction();
            }
        }

        public virtual void TakeAutomateAction()
        {
            if (_statisticsManager != null)
            {
                _statisticsManager.TakeAutomateAction();
            }
        }

        /// <summary>
        /// Builds the folder lazily from the first entry of Folders when LoadConfig did not supply
        /// one, so Folders must then have at least one entry. Cloud entries become a BGTCloudFolder
        /// with account, item and parent IDs, and local ones a BGTLocalFolder; recursion and zip
        /// scanning come from the same entry.
        /// </summary>
        public virtual BaseBGTFolder CurrentFolder
        {
            get
            {
                if (_currentFolder == null)
                {
                    bool supportscan = _configData.Folders[0].scanZip;
                    bool recurse = _configData.Folders[0].recurse;
                    CustomFolder customFolder = _configData.Folders[0].customFolder;
                    if (_configData.Folders[0].isCloudFolder)
                    {
                        _currentFolder = BGTCloudFolder.CreateInstance(customFolder.AuthId, customFolder.ItemId, customFolder.ParentId, customFolder.Spid, recurse, customFolder.FullPath, string.Empty, customFolder.NickName, supportscan);
                    }
                    else
                    {
                        _currentFolder = BGTLocalFolder.CreateInstance(customFolder.FullPath, recurse, supportscan);
                    }
                }
                return _currentFolder;
            }
        }

        /// <summary>
        /// Organizer-category tools wrap the display name in the organize title format; all others
        /// use the name as it is.
        /// </summary>
        public string GetWindowTitle()
        {
            if (_configData.UICategory == BGTUICategory.Organizer)
            {
                return string.Format(Resources.TOOL_ACTION_ORGANIZE_TITLE, _configData.ToolDisplayName);
            }
            else
            {
                return _configData.ToolDisplayName;
            }
        }

        /// <summary>
        /// True for cloud folders and for custom tools whose path is longer than 50 characters.
        /// </summary>
        public bool PrimaryMessageNeedTooltip
        {
            get
            {
                return _configData.Folder is BGTCloudFolder || 
                    (_configData.Class == BGTClass.Custom && _configData.Folder.FullPath.Length > 50);
            }
        }
        /// <summary>
        /// Builds the folder part of the window's main line. ZenlaRo and cloud folders appear as
        /// '[account] name', and custom tools use the bare display name. Other tools use the quoted
        /// full path when it fits in 50 characters, else the display name, else a shortened name
        /// with a tooltip.
        /// </summary>
        public string GetPrimaryMessage(out bool isShowToolTip, out string labelToolTip)
        {
            isShowToolTip = false;
            labelToolTip = string.Empty;
            string folderPath = string.Empty;
            Folder folder;
            if (_configData.Folder is BGTZenlaRoFolder && BGTZenlaRoFolder.GetCorrectZenlaRoFolder(out folder))
            {
                folderPath = "'[" + Utils.GetServerOrNickName((int)folder.spid, folder.aid) + "] " + _configData.FolderDisplayName + "'";
            }
            else if (_configData.Folder is BGTCloudFolder)
            {
                BGTCloudFolder cloudFolder = _configData.Folder as BGTCloudFolder;
                folderPath = "'[" + Utils.GetServerOrNickName((int)cloudFolder.Spid, cloudFolder.AuthId) + "] " + _configData.FolderDisplayName + "'";
            }
            else if (_configData.Class == BGTClass.Custom)
            {
                folderPath = _configData.FolderDisplayName;
            }
            else
            {
                if (_configData.Folder.FullPath.Length <= 50)
                {
                    folderPath = _configData.Folder.FullPath;
                }
                else if (_configData.FolderDisplayName.Length <= 50)
                {
                    folderPath = _configData.FolderDisplayName;
                }
                else
                {
                    isShowToolTip = true;
                    labelToolTip = string.Format(Resources.ACTIONS_PRIMARY_MESSAGE, "'" + _configData.FolderDisplayName + "'");
                    // Shortening keeps 25 characters from each end, so a 60-character name becomes
                    // 25 + "..." + 25 = 53 characters, and the full name goes into the tooltip
                    // text.
                    string first25CharStr = _configData.FolderDisplayName.Substring(0, 25);
                    string last25CharStr = _configData.FolderDisplayName.Substring(_configData.FolderDisplayName.Length - 25);
                    folderPath = first25CharStr + "..." + last25CharStr;
                }
                folderPath = "'" + folderPath + "'";
            }
            return string.Format(Resources.ACTIONS_PRIMARY_MESSAGE, folderPath);
        }

        /// <summary>
        /// Expects the configured folder to be a BGTCloudFolder; the account label comes from
        /// GetServerOrNickName.
        /// </summary>
        public string GetOrganizerMessage()
        {
            BGTCloudFolder cloudFolder = _configData.Folder as BGTCloudFolder;
            string folderPath = "'[" + Utils.GetServerOrNickName(cloudFolder.Spid, cloudFolder.AuthId) + "] " + _configData.FolderDisplayName + "'";
            return string.Format(Resources.ACTION_ORGANIZE_PHOTOS_PRIMARY_MESSAGE, folderPath);
        }

        public string GetSecondaryMessage()
        {
            return Resources.ACTIONS_SECONDARY_MESSAGE;
        }

        public string GetFileListName()
        {
            return Resources.LIST_HEADER;
        }

        public string GetSessionDataPath()
        {
            return _sessionDataPath;
        }

        public BGTUICategory GetToolUICategory()
        {
            return _configData.UICategory;
        }

        public BGToolType GetBGToolType()
        {
            return _configData.ToolType;
        }

        public BGTDestFolder GetDestFolder()
        {
            return _configData.DestFolder;
        }

        /// <summary>
        /// Returns the first date filter's MinDays, or 30 when no date filter is configured.
        /// </summary>
        public int GetMinAccessDays()
        { 
            foreach (BGTOption option in Utils.GetBGTOptions(_configData))
            {
                if (option is BGTDateFilter)
                {
                    return (option as BGTDateFilter).MinDays;
                }
            }
            return 30;  
        }

        /// <summary>
        /// Returns the first date filter's MaxDays, or 99999 when no date filter is configured.
        /// </summary>
        public int GetMaxAccessDays()
        {
            foreach (BGTOption option in Utils.GetBGTOptions(_configData))
            {
                if (option is BGTDateFilter)
                {
                    return (option as BGTDateFilter).MaxDays;
                }
            }
            return 99999;
        }
        

        /// <summary>
        /// Adds up space across the list's locations, counting each local drive and each cloud
        /// account once. Local folders add the drive's TotalFreeSpace, or 0 when the drive isn't
        /// ready; cloud folders add the total from GetCloudSpace. Non-local entries with spid 0 are
        /// skipped.
        /// </summary>
        public ulong GetToolFreeSpace(ItemList list)
        {
            ulong ret = 0;
            HashSet<string> freeSizeList = new HashSet<string>();
            for (int i = 0; i < list.Count; i++)
            {
                if (Utils.IsLocal((Utils.PickerId)list.folders[i].spid))
                {
                    if (list.folders[i].spid == 32)//Recycle bin.
                        continue;


                    // DriveInfo reduces the folder path to its drive root, so C:\a and C:\b both
                    // map to C:\ and that drive counts once.
                    DriveInfo info = new DriveInfo(list.folders[i].name);
                    if (!freeSizeList.Contains(info.Name))
                    {
                        ret += (ulong)(info.IsReady ? info.TotalFreeSpace : 0);
                        freeSizeList.Add(info.Name);
                    }
                }
                else
                {
                    if (list.folders[i].spid != 0 && !freeSizeList.Contains(list.folders[i].aid))
                    {
                        ICustomCloud cloud = Utils.GetWzBGTcustomcloud(list.folders[i].spid, list.folders[i].aid);
                        ulong used, total = 0;
                        cloud.GetCloudSpace(out total, out used);
                        ret += total;
                        freeSizeList.Add(list.folders[i].aid);
                    }
                }
            }
            return ret;
        }
        #endregion
        #region Notification related.
        /// <summary>
        /// PinnedFolders tools use their own summary text; both variants take the included file
        /// count and the folder display name.
        /// </summary>
        protected virtual string GetNotificationSummaryMsg()
        {
            if (_configData.ToolType == BGToolType.PinnedFolders)
            {
                return string.Format(Resources.NOTIFICATION_QACU_SUMMARY_MESSAGE, _currentFolder.GetContainFileCount(true), _configData.FolderDisplayName);
            }
            return string.Format(Resources.NOTIFICATION_SUMMARY_MESSAGE, _currentFolder.GetContainFileCount(true), _configData.FolderDisplayName);
        }
        protected virtual string GetNotificationDetailMsg()
        {
            if (_configData.ToolType == BGToolType.PinnedFolders)
            {
                return string.Format(Resources.NOTIFICATION_QACU_DETAIL_MESSAGE, _configData.FolderDisplayName, _currentFolder.GetContainFileCount(true));
            }
            return string.Format(Resources.NOTIFICATION_DETAIL_MESSAGE, _configData.FolderDisplayName, _currentFolder.GetContainFileCount(true));
        }

        protected virtual string GetNotificationNoFileSummaryMsg()
        {
            return Resources.NOTIFICATION_NO_FILES_FOUND;
        }

        protected virtual string GetNotificationFolderNotFoundSummaryMsg()
        {
            return Resources.NOTIFICATION_DEST_NOT_FOUND;
        }

        protected virtual string GetNotificationNofileDetailMsg()
        {
            // PinnedFolders tools get their own no-file wording; every other type uses the file
            // cleaner text.
            if (_configData.ToolType == BGToolType.PinnedFolders)
            {
                return string.Format(Resources.NOTIFICATION_QACU_NO_FILE_DETAIL, _configData.FolderDisplayName);

            }
            return string.Format(Resources.NOTIFICATION_FILECLEANER_NO_FILE_DETAIL, _configData.FolderDisplayName);
        }

        protected virtual string GetNotificationSignInCloudMsg(string nickName)
        {
            return string.Format(Resources.NONOTIFICATION_LOGIN_SPECIFIC_ACCOUNT_DETAIL, nickName);
        }

        protected virtual string GetGetNotificationSelectPickerMsg(string folderName)
        {
            return string.Format(Resources.NONOTIFICATION_SELECT_LOCATION_DETAIL, folderName);
        }
        protected virtual string GetNotificationAutomateFinishSummaryMsg()
        {
            return Resources.NOTIFICATION_AUTO_FINISH;

        }

        /// <summary>
        /// For the recycle bin, bracketed text is stripped from its label; the greedy pattern
        /// removes everything from the first '[' to the last ']'.
        /// </summary>
        protected virtual string GetNotificationAutomateFinishDetailMsg(int fileCount, string spaceSaving)
        {
            if (_configData.ToolType == BGToolType.RecycleBin)
            {
                string recycleBinText = Regex.Replace(Resources.TEXT_RECYCLEBIN, @"\[.*\]", string.Empty);
                return string.Format(Resources.NOTIFICATION_AUTO_FINISH_SHORT_DETAIL, _configData.ToolDisplayName, fileCount, recycleBinText, spaceSaving);

            }
            return string.Format(Resources.NOTIFICATION_AUTO_FINISH_DETAIL, _configData.ToolDisplayName, fileCount, _configData.FolderDisplayName, spaceSaving);
        }

        /// <summary>
        /// Writes three values for the tool's key, namely the action command, an empty slot and the
        /// disable command, and returns the key path, which serves as the notification's command
        /// line.
        /// </summary>
        private string GetNotificationCommand(string tempFileName)
        {
            string strActionCmd = GetActionCommand(tempFileName);
            string strDisableCmd = GetDisableCommand(tempFileName);
            RegeditOperation.SetBGTComServer(_rootKey, new string[] { strActionCmd, string.Empty, strDisableCmd });

            return BaseRegKey + "\\{" + GetGuid().ToString() + "}";
        }

        /// <summary>
        /// Builds the ShowAction command for the list file; UnprotectedCloud tools add the NoServer
        /// flag.
        /// </summary>
        private string GetActionCommand(string tempFileName)
        {
            WzBGTCommand commandDirection = WzBGTCommand.ShowAction;
            if (GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                commandDirection |= WzBGTCommand.NoServer;
            }
            return Utils.CreateWzBGTCommand(GetGuid(), tempFileName, string.Empty, string.Empty, commandDirection, 30, true);
        }
        private string GetDisableCommand(string tempFileName)
        {
            WzBGTCommand commandDirection = WzBGTCommand.Disable;
            return Utils.CreateWzBGTCommand(GetGuid(), tempFileName, string.Empty, string.Empty, commandDirection, 30, false); //30min for timeout.
        }

        /// <summary>
        /// Built like the disable command, with the Track direction and a 30-minute timeout.
        /// </summary>
        private string GetTrackCommand(string tempFileName)
        {
            WzBGTCommand commandDirection = WzBGTCommand.Track;
            return Utils.CreateWzBGTCommand(GetGuid(), tempFileName, string.Empty, string.Empty, commandDirection, 30, false); //30min for timeout.
        }

        private string GetTrackZeroCommand(string tempFileName)
        {
            WzBGTCommand commandDirection = WzBGTCommand.Track_Zero;
            return Utils.CreateWzBGTCommand(GetGuid(), tempFileName, string.Empty, string.Empty, commandDirection, 30, false); //30min for timeout.
        }

        /// <summary>
        /// Same registry layout as GetNotificationCommand, but the action slot holds a sign-in
        /// command; RunTool passes the config file name here instead of a list file.
        /// </summary>
        private string GetSignInCloudCommand(string tempFileName)
        {
            string strActionCmd = Utils.CreateSignInCloudCommand(GetGuid());
            string strDisableCmd = GetDisableCommand(tempFileName);
            RegeditOperation.SetBGTComServer(_rootKey, new string[] { strActionCmd, string.Empty, strDisableCmd });

            return BaseRegKey + "\\{" + GetGuid().ToString() + "}";
        }

        /// <summary>
        /// Same layout, with a folder-picker command in the action slot; RunTool uses it when the
        /// destination folder is missing.
        /// </summary>
        private string GetSelectPickerCommand(string tempFileName)
        {
            string strActionCmd = Utils.CreateSelectPickerCommand(GetGuid());
            string strDisableCmd = GetDisableCommand(tempFileName);
            RegeditOperation.SetBGTComServer(_rootKey, new string[] { strActionCmd, string.Empty, strDisableCmd });

            return BaseRegKey + "\\{" + GetGuid().ToString() + "}";
        }

        #endregion

        private bool LoadConfig()
        {
            // Fills _configData from the configuration named by BgtFileName; on success its Folder
            // becomes the current folder, which bypasses the lazy build in CurrentFolder.
            bool ret = Utils.LoadConfig(_configData.BgtFileName, ref _configData);
            if (ret)
            {
                _currentFolder = _configData.Folder;
            }
            return ret;
        }

        /// <summary>
        /// Prepared for plugin.
        /// </summary>
        /// <returns></returns>
        public DlgTemplate GetDlgTemplate()
        {
            return _configData.dlgTemplate;
        }

        /// <summary>
        /// Removes items for which IsFileLocked returns true; usageCount is shared by reference
        /// across all the checks.
        /// </summary>
        private void FilterInvalidFiles(ItemList items)
        {
            int usageCount = 0;
            foreach (Folder f in items.folders)
            {
                string fNormalizedPath = f.name;
                foreach (FileItem i in f.items)
                {
                    if (Utils.IsFileLocked(Path.Combine(fNormalizedPath, i.name), ref usageCount))
                    {
                        f.RemoveFile(i);
                    }
                }
            }
        }
        
        /// <summary>
        /// Only cloud folders are filtered. Each item's key is the SHA-256 hash of account ID, item
        /// ID, parent ID and name joined together, and items whose key is in the ignored list are
        /// removed; local folders pass through unchanged.
        /// </summary>
        private void FilterIgnoredFiles(ItemList items)
        {
            List<string> ignoredFiles = CurrentFolder.GetHashIgnoredFiles(_configData);
            BGTCloudFolder cloudFolder = CurrentFolder as BGTCloudFolder;
            if (cloudFolder != null)
            {
                foreach (Folder f in items.folders)
                {
                    foreach (FileItem i in f.items)
                    {
                        if (ignoredFiles.Contains(HashUtils.ComputeSha256Hash(cloudFolder.AuthId + i.iid + i.pid + i.name)))
                        {
                            f.RemoveFile(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs a finder run with its file count and a manual or schedule context, e.g.
        /// count=4|context=manual.
        /// </summary>
        public void LogFinderRunEvent(int count)
        {
            string context = _showNoFile ? "manual":"schedule";
            string strParams = string.Format("count={0}|context={1}", count.ToString(), context);
            QuavotorMethods.LogAppletFeatureEvent("feature.finder-used", strParams);
        }

        /// <summary>
        /// The frequency is filled in by GetBGToolInfo from the braced GUID and logged with the
        /// tool ID, location and trigger.
        /// </summary>
        public void LogBgtoolRunEvent(Guid guid, string toolId, bool local, bool manual)
        {
            int frequency = 0;
            QuavotorMethods.GetBGToolInfo("{" + guid.ToString() + "}", ref frequency);
            string strParams = string.Format("bgtool-used.toolid={0}|bgtool-used.frequency={1}|bgtool-used.location={2}|bgtool-used.trigger={3}", toolId, frequency, local ? "local" : "cloud", manual ? "manual" : "scheduled");
            QuavotorMethods.LogAppletFeatureEvent("feature.bgtool-used", strParams);
        }

        /// <summary>
        /// Maps exit code 200 to done, 201 to continue and any other code to close.
        /// </summary>
        public static void LogFinderRunResult(int bgtExitCode)
        {
            string result;
            if (bgtExitCode == 200)
            {
                result = "done";
            }
            else if (bgtExitCode == 201)
            {
                result = "continue";
            }
            else
            {
                result = "close";
            }
            string strParams = string.Format("result={0}", result);
            QuavotorMethods.LogAppletFeatureEvent("feature.finder-prompt", strParams);
        }
    }
}
