/*
 * Coordinates the scanner's main window. It owns the scan, result, setting and preview page view
 * models and routes ribbon, task-panel, list and result commands to them. Tab changes go through
 * CurrentTab, which asks the setting page before leaving it and reloads results when the result
 * tab opens while no scan runs. At startup SetLoadQuavotorSharedService creates a session off the
 * UI thread, then runs the nag and licence checks and closes the window if they fail; the pending
 * continuation is kept so WaitLoadQuavotorSharedService can wait on it. Immediate scans from the
 * file picker, from drag and drop or from a caller's file list all go through StartImmediateScan
 * once PrepareForScan succeeds.
 */
using PIIScanner.Properties;
using PIIScanner.Utils;
using PIIScanner.WPFUI.Command;
using PIIScanner.WPFUI.Controls;
using PIIScanner.WPFUI.Model;
using PIIScanner.WPFUI.Utils;
using PIIScanner.WPFUI.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using WizQtInterop.WizRPCInterop;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// Most public Execute methods return true unconditionally. ExecuteRemoveFormZipCommandAsync
    /// returns false when the window has no parent handle.
    /// </summary>
    internal class PIIScannerViewModel : ViewModelBase
    {
        #region Private Members
        private RibbonCommandModel          _ribbonCommands;
        private MainViewCommandModel        _mainViewCommands;
        private PIIScannerView              _pIIScannerView;
        /// <summary>
        /// Backing field for CurrentTab. Writing it directly skips the settings prompt, the change
        /// notification and the result loading.
        /// </summary>
        private TabId                       _currentTab;
        private bool                        _isDraging;
        private double                      _scannerListColumnWidth;
        private double                      _resultListColumnWidth;
        private bool                        _isQuavoTorLoaded;
        /// <summary>
        /// Created only once a nonzero session handle is obtained. Otherwise it stays null, which
        /// DisposeJobManagement checks.
        /// </summary>
        private JobManagement               _jobManagement;
        /// <summary>
        /// Holds the ContinueWith task of the startup load, not just the session creation. It is
        /// set back to null when the window closes during loading and after it has been waited on.
        /// </summary>
        private System.Threading.Tasks.Task _delayLoadQuavotorSharedService;
        #endregion


        /// <summary>
        /// The base constructor receives the view's window handle and the cursor callback. The same
        /// callback goes to all four page view models, and each also gets this instance. The tab
        /// starts at ScanTab through the field, so no prompt or notification runs.
        /// </summary>
        public PIIScannerViewModel(PIIScannerView view, Action<bool> adjustPaneCursor)
            : base(view.WindowHandle, adjustPaneCursor)
        {
            _pIIScannerView = view;
            _currentTab = TabId.ScanTab;
            ScanPageViewModel = new ScanPageViewModel(this, adjustPaneCursor);
            ResultPageViewModel = new ResultPageViewModel(this, adjustPaneCursor);
            SettingPageViewModel = new SettingPageViewModel(this, adjustPaneCursor);
            PreviewPageViewModel = new PreviewPageViewModel(this, adjustPaneCursor);
        }
        /// <summary>
        /// Shows any exception's message as a warning over the main window and returns true.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DisplayWarningMessage(PIIScannerView.WindowHandle, ex.Message);
            return true;
        }

        #region Public Properties

        /// <summary>
        /// Ribbon tab commands.
        /// </summary>
        public RibbonCommandModel RibbonCommands
        {
            get
            {
                // Created on first access and reused afterwards. MainViewCommands follows the same
                // lazy pattern.
                return _ribbonCommands ?? (_ribbonCommands = new RibbonCommandModel(this));
            }
        }

        /// <summary>
        /// Main view commands.
        /// </summary>
        public MainViewCommandModel MainViewCommands
        {
            get
            {
                return _mainViewCommands ?? (_mainViewCommands = new MainViewCommandModel(this));
            }
        }
        public PIIScannerView PIIScannerView
        {
            get
            {
                return _pIIScannerView;
            }
        }
        public ScanPageViewModel ScanPageViewModel
        {
            get;
            private set;
        }
        public ResultPageViewModel ResultPageViewModel
        {
            get;
            private set;
        }
        public SettingPageViewModel SettingPageViewModel
        {
            get;
            private set;
        }
        public PreviewPageViewModel PreviewPageViewModel
        {
            get;
            private set;
        }
        public ScanItem CurrentScanningItem
        {
            get;
            private set;
        }
        public bool IsCalledByQuavoTor
        {
            get
            {
                // A nonzero parent handle means the window was opened by a host window. The
                // archive removal commands refuse to run without one.
                return PIIScannerView.ParentHandle != IntPtr.Zero;
            }
        }
        public bool IsQuavoTorLoaded
        {
            get
            {
                return _isQuavoTorLoaded;
            }
            private set
            {
                if (_isQuavoTorLoaded != value)
                {
                    _isQuavoTorLoaded = value;
                }
            }
        }
        public TabId CurrentTab
        {
            get
            {
                return _currentTab;
            }
            set
            {
                // Leaving the setting tab needs PromptSavingSettings to return true. If it returns
                // false, the old tab stays, nothing is notified and no results load. Example:
                // switching from Setting to Scan with a declined prompt leaves CurrentTab at
                // SettingTab.
                if (_currentTab != value)
                {
                    if (_currentTab != TabId.SettingTab || SettingPageViewModel.PromptSavingSettings())
                    {
                        _currentTab = value;
                        Notify("CurrentTab");
                        // Results load on entering the result tab except while a scan runs.
                        // StartImmediateScan sets IsScanning first so this load is skipped, and it
                        // loads the results itself when the scan ends.
                        if (_currentTab == TabId.ResultTab && !ResultPageViewModel.IsScanning)
                        {
                            ResultPageViewModel.LoadScanResult();
                        }
                    }
                }
            }
        }
        public bool IsDragging
        {
            get
            {
                return _isDraging;
            }
            set
            {
                if (_isDraging != value)
                {
                    _isDraging = value;
                    Notify("IsDragging");
                }
            }
        }
        public double ScannerListColumnWidth
        {
            get
            {
                return _scannerListColumnWidth;
            }
            set
            {
                if (_scannerListColumnWidth != value)
                {
                    _scannerListColumnWidth = value;
                    Notify("ScannerListColumnWidth");
                }
            }
        }
        public double ResultListColumnWidth
        {
            get
            {
                return _resultListColumnWidth;
            }
            set
            {
                if (_resultListColumnWidth != value)
                {
                    _resultListColumnWidth = value;
                    Notify("ResultListColumnWidth");
                }
            }
        }
        #endregion


        #region Public APIs

        /// <summary>
        /// Reads the stored setting strings into SettingPageViewModel. A category or file-type
        /// string that names no enum member falls back to All; for example, a stored "xyz" gives
        /// InfomationCategories.All. The maximum file size and the preview zoom index are copied
        /// without checks.
        /// </summary>
        public void LoadSettings()
        {
            InfomationCategories oInfoCat;
            if (Enum.TryParse(Properties.Settings.Default.CategoriesSetting, out oInfoCat))
            {
                SettingPageViewModel.InfomationCatSetting = oInfoCat;
            }
            else
            {
                SettingPageViewModel.InfomationCatSetting = InfomationCategories.All;
            }

            ScanFileType oScanFileType;
            if (Enum.TryParse(Properties.Settings.Default.FileTypeSetting, out oScanFileType))
            {
                SettingPageViewModel.ScanFileTypeSetting = oScanFileType;
            }
            else
            {
                SettingPageViewModel.ScanFileTypeSetting = ScanFileType.All;
            }

            SettingPageViewModel.MaxmumFileSize = Properties.Settings.Default.MaxFileSize;
            SettingPageViewModel.PreviewZoomInOutSelectedIndex = Properties.Settings.Default.PreviewZoomInOutSelectedIndex;
        }
        /// <summary>
        /// Copies the view's position, size and window state into Settings.Default. The state is
        /// stored as its integer enum value.
        /// </summary>
        public void SaveSettings()
        {
            Properties.Settings.Default.WindowPosLeft = _pIIScannerView.Left;
            Properties.Settings.Default.WindowPosTop = _pIIScannerView.Top;
            Properties.Settings.Default.WindowsWidth = _pIIScannerView.Width;
            Properties.Settings.Default.WindowsHeight = _pIIScannerView.Height;
            Properties.Settings.Default.WindowsState = (int)_pIIScannerView.WindowState;
        }
        /// <summary>
        /// Starts the startup chain and returns at once. The pane cursor is switched off, a session
        /// is created on a worker task, and a continuation then attaches the session to job
        /// management, waits for the window handle and runs the nag and licence checks. A failed
        /// check or any exception closes the window through CloseAppletWhileLoadSharedService. Only
        /// the success path turns the cursor back on.
        /// </summary>
        public void SetLoadQuavotorSharedService()
        {
            PIIScannerView.AdjustPaneCursor(false);
            // The field keeps the ContinueWith task, so waiting on it covers the checks as well as
            // the session creation.
            _delayLoadQuavotorSharedService =
            Task.Factory.StartNew(()=> {
                PIIScannerView.QuavotorSharedServiceHandle = QuavoTorMethods.CreateSession(7, "INHERIT", string.Empty);
            }).ContinueWith( task => {
                try
                {
                    // A zero handle means no session. In that case no job management object is
                    // created and DisposeJobManagement does nothing.
                    if (PIIScannerView.QuavotorSharedServiceHandle != IntPtr.Zero)
                    {
                        _jobManagement = new JobManagement();
                        _jobManagement.AddProcess(PIIScannerView.QuavotorSharedServiceHandle);
                    }

                    // The calls below pass WindowHandle. So, when the window is visible, this
                    // polls every 10 ms until the handle is nonzero and pumps messages while it
                    // waits.
                    if (PIIScannerView.IsVisible)
                    {
                        TaskExtension.WaitWithMsgPump(
                            Task.Factory.StartNew(()=> {
                                while (true)
                                {
                                    if (PIIScannerView.WindowHandle != IntPtr.Zero)
                                    {
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(10);
                                }
                        }));
                    }
                    // The window may have started closing while the session was being created; the
                    // session is destroyed here so it is not left behind, and the task field is
                    // cleared so WaitLoadQuavotorSharedService does not wait on it.
                    if (PIIScannerView.IsClosing)
                    {
                        if (PIIScannerView.QuavotorSharedServiceHandle != IntPtr.Zero)
                        {
                            QuavoTorMethods.DestroySession(PIIScannerView.QuavotorSharedServiceHandle);
                        }
                        _delayLoadQuavotorSharedService = null;
                        return;
                    }

                    // ShowNag runs on the UI thread through the synchronous Dispatcher.Invoke, so
                    // bMessagebox holds its answer before the check below.
                    bool bMessagebox = true;
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => 
                    {
                        bMessagebox = QuavoTorMethods.ShowNag(PIIScannerView.WindowHandle);
                    }));
                    // A false answer closes the window only when a session exists. With a zero
                    // handle the licence check still runs.
                    if ( !bMessagebox && PIIScannerView.QuavotorSharedServiceHandle != IntPtr.Zero)
                    {
                        CloseAppletWhileLoadSharedService();
                        return;
                    }

                    // The value stays -1 if GetLicenseStatus does not set it. Any status other
                    // than 1, including -1, triggers the interactive CheckLicense, and only a
                    // failure there closes the window.
                    int iLicenseStatus = -1;
                    QuavoTorMethods.GetLicenseStatus(PIIScannerView.WindowHandle, ref iLicenseStatus);
                    if (iLicenseStatus != 1)
                    {
                        if (!QuavoTorMethods.CheckLicense(PIIScannerView.WindowHandle))
                        {
                            CloseAppletWhileLoadSharedService();
                            return;
                        }
                    }
                }
                catch(Exception)
                {
                    // Any exception in the continuation ends in closing the window without
                    // IsQuavoTorLoaded being set.
                    CloseAppletWhileLoadSharedService();
                    return;
                }

                // Runs only after the licence checks pass; IsQuavoTorLoaded becomes true here and
                // nowhere else.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Activate and Focus are called only on a loaded window. The cursor is
                    // restored in either case.
                    if (PIIScannerView.IsLoaded)
                    {
                        PIIScannerView.Activate();
                        PIIScannerView.Focus();
                    }
                    PIIScannerView.AdjustPaneCursor(true);
                    IsQuavoTorLoaded = true;
                }));
                });
        }
        /// <summary>
        /// Always marshals to the UI thread. It clears the pending task before Close, so
        /// WaitLoadQuavotorSharedService, if it is reached while the window closes, finds null and
        /// returns without waiting.
        /// </summary>
        public void CloseAppletWhileLoadSharedService()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                _delayLoadQuavotorSharedService = null;
                PIIScannerView.Close();
            }));
        }
        /// <summary>
        /// Blocks with a message pump until the startup continuation ends, then clears the field.
        /// Does nothing when no load is pending.
        /// </summary>
        public void WaitLoadQuavotorSharedService()
        {
            if (_delayLoadQuavotorSharedService != null)
            {
                TaskExtension.WaitWithMsgPump(_delayLoadQuavotorSharedService);
                _delayLoadQuavotorSharedService = null;
            }
        }
        /// <summary>
        /// Calls RemoveAssociatedCloseProcess before Dispose. It is a no-op when no session handle
        /// was ever obtained.
        /// </summary>
        public void DisposeJobManagement()
        {
            if (_jobManagement != null)
            {
                _jobManagement.RemoveAssociatedCloseProcess();
                _jobManagement.Dispose();
            }
        }

        #endregion


        #region Common Method

        /// <summary>
        /// The order matters. IsScanning is set before CurrentTab so the tab switch skips
        /// LoadScanResult, and the item joins QuickScanList before scanning starts. If leaving the
        /// setting tab is declined, the tab stays but the scan still runs. After StartScanning
        /// completes, the results load and the page opens this item's results directly.
        /// </summary>
        public async Task StartImmediateScan(ScanItem scanItem)
        {
            ResultPageViewModel.CurrentScanItem = scanItem;
            ResultPageViewModel.IsScanning = true;
            CurrentTab = TabId.ResultTab;
            ScanPageViewModel.QuickScanList.Add(scanItem);
            await scanItem.StartScanning();
            ResultPageViewModel.IsReviewing = true;
            ResultPageViewModel.LoadScanResult();
            ResultPageViewModel.ReviewScannerResults(scanItem.ResultItem);
        }
        /// <summary>
        /// Scans the given files with _zipName as the item's name. When PrepareForScan fails, a
        /// warning is shown instead. Returns true either way, after the scan has finished when one
        /// was started.
        /// </summary>
        public async Task<bool> ScanByQuavoTor(List<string> files, string _zipName)
        {
            ScanItem _item = new ScanItem(files);
            if (_item.PrepareForScan())
            {
                _item.Name = _zipName;
                await StartImmediateScan(_item);
            }
            else
            {
                FlatMessageWindows.DisplayWarningMessage(PIIScannerView.WindowHandle, Properties.Resources.WARNING_NO_FILE_SCAN);
            }
            return true;
        }

        #endregion


        #region LEFT TASK PANEL COMMAND

        /// <summary>
        /// Rebuilds results from the scan file named by ToastScanXml; if that file does not load,
        /// nothing happens. A matching existing scanner is reused: an immediate one always gets its
        /// count, temp file and results refreshed, while others get results only when they have
        /// none. With no match, a new item is built from the file's name, count and type.
        /// </summary>
        public void ExecuteToastTakeAction()
        {
            ScanTempFileFormat oTempFile = null;
            if (FileOperation.LoadXml<ScanTempFileFormat>(PIIScannerView.ToastScanXml, ref oTempFile))
            {
                ScanItem _item = ScanPageViewModel.GetExistScanner(oTempFile, PIIScannerView.ToastScanXml);
                if (_item != null)
                {
                    if (_item.ScanItemType == ScanType.Immediate)
                    {
                        _item.ScanFileCount = oTempFile.ScannerFileCount;
                        _item.ScanTempFile = PIIScannerView.ToastScanXml;
                        _item.GenerateFakeScanResult();
                    }
                    else if(_item.ResultItem == null)
                    {
                        _item.GenerateFakeScanResult();
                    }
                }
                else
                {
                    _item = new ScanItem(oTempFile.ScannerName);
                    _item.ScanFileCount = oTempFile.ScannerFileCount;
                    _item.ScanItemType = oTempFile.ScannerType;
                    _item.ScanTempFile = PIIScannerView.ToastScanXml;
                    _item.GenerateFakeScanResult();
                }
                
                // Marks the item ReadyToScan and opens the result tab in review mode on its
                // results.
                _item.ItemStatus = ItemStatus.ReadyToScan;
                CurrentTab = TabId.ResultTab;
                ResultPageViewModel.IsReviewing = true;
                ResultPageViewModel.LoadScanResult();
                ResultPageViewModel.ReviewScannerResults(_item.ResultItem);
            }
        }
        /// <summary>
        /// Shows the schedule dialog filled with the existing scheduled names. Only an accepted
        /// dialog creates a scanner; a cancelled or null result does nothing.
        /// </summary>
        public bool ExecuteCreateCommand()
        {
            ScheduledScanView view = new ScheduledScanView(PIIScannerView);
            view.InitDataContext(ScanPageViewModel.GetScheduledScannerNames());
            if (view.ShowDialog().GetValueOrDefault())
            {
                ScanPageViewModel.CreateScheduledScanner(view.ScanItem);
            }
            return true;
        }
        /// <summary>
        /// Scans run in parallel. Each selected, available item that prepares is started at once
        /// and collected, and unavailable items are skipped silently. Items that fail
        /// PrepareForScan are deselected and listed in one warning, shown while the other scans run
        /// and before they are all awaited.
        /// </summary>
        public async Task<bool> ExecuteScanCommandAsync()
        {
            if (ScanPageViewModel.SelectedScanList.Count > 0)
            {
                List<Task> _tasks = new List<Task>();
                List<string> noScanFile = new List<string>();
                // Iterates a copy because clearing IsSelected inside the loop may change
                // SelectedScanList.
                foreach ( var item in ScanPageViewModel.SelectedScanList.ToList())
                {
                    if (item.Available)
                    {
                        if (!item.PrepareForScan())
                        {
                            item.IsSelected = false;
                            noScanFile.Add(item.Name);
                        }
                        else
                        {
                            _tasks.Add(item.StartScanning());
                        }
                    }
                }

                if (noScanFile.Count > 0)
                {
                    string noScannerList = string.Empty;
                    foreach (var  _name in noScanFile)
                    {
                        // Builds a quoted list. For example, names A and B give "'A', 'B', ",
                        // which Trim and TrimEnd turn into "'A', 'B'".
                        noScannerList = noScannerList + "'" + _name + "', " ;
                    }
                    noScannerList = noScannerList.Trim().TrimEnd(',');
                    FlatMessageWindows.DisplayWarningMessage(PIIScannerView.WindowHandle, string.Format(Properties.Resources.WARNING_NO_FILE_SCAN_SCHEDULE, noScannerList));
                }

                await Task.WhenAll(_tasks);
            }
            return true;
        }
        /// <summary>
        /// Runs only when exactly one scanner is selected, and changes it only if the dialog is
        /// accepted.
        /// </summary>
        public bool ExecuteModifyCommand()
        {
            if (ScanPageViewModel.SelectedScanList.Count == 1)
            {
                var item = ScanPageViewModel.SelectedScanList[0];
                ScheduledScanView view = new ScheduledScanView(PIIScannerView);
                view.InitDataContext(ScanPageViewModel.GetScheduledScannerNames());
                view.ModifyCurrentScan(item);
                if (view.ShowDialog().GetValueOrDefault())
                {
                    // On a rename, the scheduler task under the old name is deleted before the
                    // item takes the new name.
                    if (!item.Name.Equals(view.ScanItem.Name))
                    {
                        PIIScanner.WPFUI.Utils.TaskScheduler.TryDeleteTask(item.Name);
                        item.Name = view.ScanItem.Name;
                    }

                    item.Frequency = view.ScanItem.Frequency;
                    item.IncludeSubfolders = view.ScanItem.IncludeSubfolders;
                    // The folder collection is cleared and refilled in place rather than replaced,
                    // so the item keeps the same collection instance.
                    item.Folders.Clear();
                    foreach (var subItemFolder in view.ScanItem.Folders)
                    {
                        item.Folders.Add(subItemFolder);
                    }
                    item.StartDate = view.ScanItem.StartDate;
                    item.ScanTime = view.ScanItem.ScanTime;
                }
            }

            return true;
        }
        /// <summary>
        /// Asks once for confirmation, then deletes every selected scanner and raises the list
        /// change once at the end.
        /// </summary>
        public bool ExecuteDeleteCommand()
        {
            if (ScanPageViewModel.SelectedScanList.Count > 0)
            {
                if (FlatMessageWindows.DisplayConfirmationMessage(PIIScannerView.WindowHandle, Properties.Resources.WARNING_DELETE_SCHEDULED_SCAN, Properties.Resources.WARNING_DELETE_SCHEDULE_SCANNER))
                {
                    // Iterates a snapshot because removing items from ScheduledScanList may change
                    // the selection during the loop.
                    foreach (var item in ScanPageViewModel.SelectedScanList.ToArray())
                    {
                        ScanPageViewModel.ScheduledScanList.Remove(item);
                        item.DeleteScanItem();
                        // The scheduler task is removed by the item's name after the item itself
                        // has been deleted.
                        PIIScanner.WPFUI.Utils.TaskScheduler.TryDeleteTask(item.Name);
                    }
                    ScanPageViewModel.NotifyScannerListChanged();
                }
            }

            return true;
        }
        /// <summary>
        /// Lets the picker fill up to 256 entries. fileSelectionCount starts at that buffer size
        /// and is read back as the number of items returned, and their itemId values become the
        /// files to scan.
        /// </summary>
        public async Task<bool> ExecuteChooseFileCommandAsync()
        {
            int fileSelectionCount = 256;
            string fileSelectionTitle = Properties.Resources.LABLE_OPEN;
            string strButtonCaption = Properties.Resources.LABLE_OPEN;
            WzCloudItem4 defaultFolder = FileOperation.GetOpenPickerDefaultFolder();
            string strFilter = SettingPageViewModel.GenerateChooseFileFilter();
            WzCloudItem4[] arCloudItem = new WzCloudItem4[fileSelectionCount];
            WindowInteropHelper helper = new WindowInteropHelper(PIIScannerView);
            if (QuavoTorMethods.FileSelection(helper.Handle, fileSelectionTitle, strButtonCaption, strFilter, defaultFolder, arCloudItem,
                                                          ref fileSelectionCount, false, true, true, false, false, false))
            {
                List<string> files = new List<string>();
                for (int i = 0; i < fileSelectionCount; i++)
                {
                    files.Add(arCloudItem[i].itemId);
                }
                ScanItem item = new ScanItem(files);
                if (item.PrepareForScan())
                {
                    await StartImmediateScan(item);
                }
                else
                {
                    FlatMessageWindows.DisplayWarningMessage(PIIScannerView.WindowHandle, Properties.Resources.WARNING_NO_FILE_SCAN);
                }
            }

            return true;
        }
        /// <summary>
        /// Dropped paths become one immediate scan. When PrepareForScan finds more than one file,
        /// the item is named from LABLE_SCAN_FILES filled with that count; for example, 3 files
        /// fill it with 3. A single file keeps whatever name ScanItem gave it.
        /// </summary>
        public async Task<bool> ExecuteDragFromExplorerAsync(string[] files)
        {
            ScanItem item = new ScanItem(files.ToList());
            if (item.PrepareForScan())
            {
                if (item.ScanFileCount > 1)
                {
                    item.Name = string.Format(Properties.Resources.LABLE_SCAN_FILES, item.ScanFileCount);
                }
                await StartImmediateScan(item);
            }
            else
            {
                FlatMessageWindows.DisplayWarningMessage(PIIScannerView.WindowHandle, Properties.Resources.WARNING_NO_FILE_SCAN);
            }
            return true;
        }
        #endregion


        #region SCANNER LIST COMMAND
        /// <summary>
        /// Marks the scanner ReadyToScan, opens the result tab and returns to the result root.
        /// </summary>
        public bool ExecuteSeeResultCommand(ScheduledScanItem scanItem)
        {
            scanItem.ItemStatus = ItemStatus.ReadyToScan;
            CurrentTab = TabId.ResultTab;
            ResultPageViewModel.GoToResultRoot();
            return true;
        }
        #endregion


        #region SCAN RESULT COMMAND

        /// <summary>
        /// Both review commands set IsReviewing before moving into the scanner or file detail view.
        /// </summary>
        public bool ExecuteReviewScannerCommand(ResultItem item)
        {
            ResultPageViewModel.IsReviewing = true;
            ResultPageViewModel.ReviewScannerResults(item);
            return true;
        }
        public bool ExecuteReviewDetailCommand(ResultFileItem item)
        {
            ResultPageViewModel.IsReviewing = true;
            ResultPageViewModel.ReviewFileDetails(item);
            return true;
        }
        public bool ExecuteExitPreviewCommand()
        {
            ResultPageViewModel.PreviewFile(false);

            return true;
        }
        /// <summary>
        /// Level 0 is the root and level 1 the scanner. A jump happens only when deeper crumbs
        /// exist, so clicking the last crumb does nothing. Example: with three crumbs, level 1
        /// reopens the file list of CurrentResultItem.
        /// </summary>
        public bool ExecuteResultNavigateCommand(Breadcrumb breadcrumb)
        {
            if (breadcrumb.Level == 0 && ResultPageViewModel.Breadcrumbs.Count > 1)
            {
                ResultPageViewModel.GoToResultRoot();
            }
            else if(breadcrumb.Level == 1 && ResultPageViewModel.Breadcrumbs.Count > 2)
            {
                ResultPageViewModel.ReviewScannerResults(ResultPageViewModel.CurrentResultItem);
            }
            return true;
        }
        /// <summary>
        /// Acts on the current result view: the root, a scanner's file list or a file's detail.
        /// When the selection covers the whole list, or the detail view shows the only file, it
        /// hands off to ExecuteDismissAllCommand so the scanner result goes as well; otherwise only
        /// the selected entries are dismissed. Example: 3 of 3 files selected dismisses all, while
        /// 2 of 3 dismisses those two.
        /// </summary>
        public bool ExecuteDismissCommand()
        {
            if (ResultPageViewModel.ShowRoot)
            {
                if (ResultPageViewModel.SelectedResultList.Count == ResultPageViewModel.ScannerResultList.Count)
                {
                    ExecuteDismissAllCommand();
                }
                else
                {
                    ScanPageViewModel.DismissScannerResult(ResultPageViewModel.SelectedResultList);
                    ResultPageViewModel.LoadScanResult();
                }
            }
            else if (ResultPageViewModel.ReviewScannerResult)
            {
                if (ResultPageViewModel.SelectedResultFileList.Count == ResultPageViewModel.ScannerResultFileList.Count)
                {
                    ExecuteDismissAllCommand();
                }
                else
                {
                    ResultPageViewModel.DismissFile(ResultPageViewModel.SelectedResultFileList);
                }
            }
            else if (ResultPageViewModel.ReviewFileDetail)
            {
                if (ResultPageViewModel.ScannerResultFileList.Count == 1)
                {
                    ExecuteDismissAllCommand();
                }
                else
                {
                    List<ResultFileItem> items = new List<ResultFileItem> { ResultPageViewModel.CurrentResultFile };
                    ResultPageViewModel.DismissFile(items);
                }
            }
            return true;
        }
        /// <summary>
        /// At the root, results are cleared from both the scan page and the result page. Inside a
        /// scanner or a file detail, only the current scanner's result is dismissed and its file
        /// list emptied. When no view flag is set, nothing happens.
        /// </summary>
        public bool ExecuteDismissAllCommand()
        {
            if (ResultPageViewModel.ShowRoot)
            {
                ScanPageViewModel.DismissAllScannerResult();
                ResultPageViewModel.DismissAllScannerResult();
            }
            else if (ResultPageViewModel.ReviewScannerResult)
            {
                List<ResultItem> items = new List<ResultItem> { ResultPageViewModel.CurrentResultItem };
                ScanPageViewModel.DismissScannerResult(items);
                ResultPageViewModel.DismissAllFile();
            }
            else if (ResultPageViewModel.ReviewFileDetail)
            {
                List<ResultItem> items = new List<ResultItem> { ResultPageViewModel.CurrentResultItem };
                ScanPageViewModel.DismissScannerResult(items);
                ResultPageViewModel.DismissAllFile();
            }

            return true;
        }

        /// <summary>
        /// Enters preview with the loading state on, then starts PreviewFile without awaiting it.
        /// So this returns true before the preview is ready.
        /// </summary>
        public bool ExecutePreviewCommand()
        {
            ResultPageViewModel.PreviewFile(true);
            _pIIScannerView.SetWindowLoadingStatus(true);
            PreviewFile(ResultPageViewModel.CurrentResultFile.FilePath);
            return true;
        }
        /// <summary>
        /// Loads the file on the thread pool, then renders page 0. The awaits resume on the
        /// captured context, where the zoom selection is updated and the loading state cleared.
        /// </summary>
        private async void PreviewFile( string filePath)
        {
            await Task.Run(() => { PreviewPageViewModel.UpdateFileToPreview(filePath);  });
            await PreviewPageViewModel.UpdatePreviewImageAsync(0, true);
            _pIIScannerView.UpdateViewZoomInOutComboBoxSelection();
            _pIIScannerView.SetWindowLoadingStatus(false);
        }
        /// <summary>
        /// Works only when the window was opened with a parent handle; otherwise it returns false
        /// at once. Removal runs on the thread pool, and the dismiss steps wait for it, following
        /// ExecuteDismissCommand: all files, or the only file in the detail view, dismiss the whole
        /// scanner. At the result root nothing is removed and true is returned.
        /// </summary>
        public async Task<bool> ExecuteRemoveFormZipCommandAsync()
        {
            if (!IsCalledByQuavoTor)
            {
                return false;
            }

            if (ResultPageViewModel.ReviewScannerResult)
            {
                if (ResultPageViewModel.SelectedResultFileList.Count == ResultPageViewModel.ScannerResultFileList.Count)
                {
                    // GetSelectedFileList is evaluated inside the worker lambda, not on the
                    // calling thread.
                    await Task.Run(() => { ExecuteRemoveFromZip(ResultPageViewModel.GetSelectedFileList()); });
                    ExecuteDismissAllCommand();
                }
                else
                {
                    await Task.Run(() => { ExecuteRemoveFromZip(ResultPageViewModel.GetSelectedFileList()); });
                    //order can not change, must after remove task completed
                    ResultPageViewModel.DismissFile(ResultPageViewModel.SelectedResultFileList);
                }
            }
            else if (ResultPageViewModel.ReviewFileDetail)
            {
                if (ResultPageViewModel.ScannerResultFileList.Count == 1)
                {
                    await Task.Run(() => { ExecuteRemoveFromZip(ResultPageViewModel.GetSelectedFileList()); });
                    ExecuteDismissAllCommand();
                }
                else
                {
                    await Task.Run(() => { ExecuteRemoveFromZip(ResultPageViewModel.GetSelectedFileList()); });
                    //order can not change, must after remove task completed
                    List<ResultFileItem> items = new List<ResultFileItem> { ResultPageViewModel.CurrentResultFile };
                    ResultPageViewModel.DismissFile(items);
                }
            }
            return true;
        }
        /// <summary>
        /// Nothing is removed from a read-only archive. Otherwise each listed name is removed one
        /// at a time through the view. An ObjectDisposedException is passed on to the caller.
        /// </summary>
        private bool ExecuteRemoveFromZip(List<string> fileLists)
        {
            if (!IsCalledByQuavoTor)
            {
                return false;
            }
            bool returnValue = false;
            try
            {
                if (!_pIIScannerView.CheckCurrentArchiveIsReadOnly())
                {
                    foreach (string sFileName in fileLists)
                    {
                        _pIIScannerView.RemoveFileFromArchive(sFileName);
                    }
                }
            }
            catch (System.ObjectDisposedException)
            {
                throw;
            }
            return returnValue;
        }
        #endregion


        #region SETTING PAGE COMMAND

        public bool ExecuteReturnScanCommand()
        {
            // Goes through CurrentTab, so leaving the setting tab still asks PromptSavingSettings
            // first.
            CurrentTab = TabId.ScanTab;
            return true;
        }
        public bool ExecuteReturnQuavotorCommand()
        {
            _pIIScannerView.Close();
            return true;
        }
        public bool ExecuteResetDefaultCommand()
        {
            SettingPageViewModel.ResetToDefaultSettings();
            return true;
        }
        /// <summary>
        /// Saving and restoring happen before the tab change, because leaving the setting tab
        /// through CurrentTab first calls PromptSavingSettings.
        /// </summary>
        public bool ExecuteSaveSettingsCommand()
        {
            SettingPageViewModel.SaveCurrentSettings();
            CurrentTab = TabId.ScanTab;
            return true;
        }
        public bool ExecuteCancelSettingsCommand()
        {
            // Puts back the saved values, then returns to the scan tab through the same prompt
            // check.
            SettingPageViewModel.RestoreSavedSettings();
            CurrentTab = TabId.ScanTab; 
            return true;
        }
        #endregion
    }
}
