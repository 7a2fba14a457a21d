/*
 * Drives a file-action window: it lists the entries of the current folder, narrows them by access
 * age and a count limit, and hands the selected files to an external helper process that deletes,
 * wipes, recycles, zips, moves or organizes them. Init builds one SectionModel per dialog-template
 * section and subscribes this class's handlers to the ListViewNavigator's events. Init must run
 * before any handler, because the handlers read _adjustWindowsCursor, _itemList and the
 * navigator's GalroVelInfo. Each action turns the selection into an ItemList with
 * GetSelectedItemList, writes it to a JSON temp file and starts the helper; its completion
 * callback runs RemoveSelectedFilesInList, which drops the handled entries and refreshes the
 * counts. The stop-showing and resume-showing handlers store or delete ignored-file records
 * through the DAL classes and move entries between IgnoredFileEntries and LastAccessedEntries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using GalroVel.CommonUtils;
using GalroVel.Controls;
using GalroVel.Model;
using GalroVel.Model.ControlModel;
using GalroVel.Model.DalModel;
using GalroVel.View;
using GalroVel.ViewModel.EntryOperator;
using GalroVel.DAL;
using System.Threading.Tasks;

namespace GalroVel.ViewModel
{
    /// <summary>
    /// Implements IBGTViewModels and passes itself into every SectionModel, so the sections can
    /// reach the sibling view models held in the public properties below.
    /// ListViewModel.BGTViewModels is read back in ListChildEntriesTask the same way. None of those
    /// properties is set in this class. Each of them may be null unless a particular handler
    /// dereferences it.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BGTActionWindowViewModel : ControlBaseModel, IBGTViewModels
    {
        /// <summary>
        /// Created on first read of UserSections, so Init can add to it without a separate
        /// allocation step.
        /// </summary>
        private ObservableCollection<SectionModel> _userSections;

        /// <summary>
        /// Only forwarded to ListViewNavigator.Init; this class does not read it anywhere else.
        /// </summary>
        private readonly bool _isProOrEvalProPhaseOrEnterprise;

        private readonly string _upgradeOrBuyUri;

        /// <summary>
        /// Handle of BGTActionWindow.MainWindow, captured in the constructor.
        /// WindowInteropHelper.Handle is IntPtr.Zero if that window has no native window yet at
        /// that point. It owns the locked-file dialogs in FilterInvalidFiles and is passed to the
        /// navigator's Init.
        /// </summary>
        private readonly IntPtr _windowHandle;

        /// <summary>
        /// One-shot flag. ClickResumeShowingSelectedFilesButtonAction sets it when the age range
        /// shows "all" or is absent. The next count calculation in the resume handler, FilterFiles
        /// or ShowIgnoredFiles then uses every entry and clears the flag again.
        /// </summary>
        private bool _isShowAllFiles = false;

        public delegate void NotifyShowingFilesEventHandler();
        /// <summary>
        /// Raised by the ShowFiles setter, only when the text actually changes.
        /// </summary>
        public event NotifyShowingFilesEventHandler NotifyShowingFilesEvent;

        public delegate void NotifyShowingFilesHeaderEventHandler();
        /// <summary>
        /// Raised by the ShowFilesHeader setter, only when the header actually changes.
        /// </summary>
        public event NotifyShowingFilesHeaderEventHandler NotifyShowingFilesHeaderEvent;

        /// <summary>
        /// Dispatcher of the action window. Entries.Update is pushed through it synchronously at
        /// Background priority, so the bound collection changes on that dispatcher's thread.
        /// </summary>
        private Dispatcher _bgtActionWindowDispatcher;

        /// <summary>
        /// Stores the arguments and captures the main window handle. It sets ExecuteCloudTask as
        /// the default executor and creates the navigator with the parent handle, which
        /// ActionWindow_Closing and ClickGoFolderButtonAction later use to reach the files pane.
        /// </summary>
        public BGTActionWindowViewModel(IntPtr parentHandle, Dispatcher dispatcher, bool isProOrEvalProPhaseOrEnterprise, string upgradeOrBuyUri)
        {
            _bgtActionWindowDispatcher = dispatcher;
            _isProOrEvalProPhaseOrEnterprise = isProOrEvalProPhaseOrEnterprise;
            _upgradeOrBuyUri = upgradeOrBuyUri;
            WindowInteropHelper windowInterop = new WindowInteropHelper(BGTActionWindow.MainWindow);
            _windowHandle = windowInterop.Handle;
            // Init copies this delegate into the navigator. A later set of the Executor property
            // changes only this field and not the copy the navigator already holds.
            _executor = ExecuteCloudTask;
            _listViewNavigator = new ListViewNavigator { ParentHandle = parentHandle };
            // The navigator is exposed through the ListViewNavigator property as well. The code
            // reads either the field or the property, and both refer to the same object.
            ListViewNavigator = _listViewNavigator;
        }

        /// <summary>
        /// Runs an asynchronous action with the page locked. It receives a factory for the work
        /// Task and returns a Task that completes once that work has finished.
        /// </summary>
        private Func<Func<Task>, Task> _executor;

        private ListViewNavigator _listViewNavigator;

        /// <summary>
        /// Nesting depth of LockPage calls. Only the change from 0 to 1 and the change back to 0
        /// touch the cursor.
        /// </summary>
        private int _lockCount;

        /// <summary>
        /// Called with false on the first lock and with true on the final unlock, because LockPage
        /// passes !dolock.
        /// </summary>
        Action<bool> _adjustWindowsCursor;

        /// <summary>
        /// Shared ItemList supplied by Init. Only its notificationJsonData counters are written
        /// here, by CountFilesNumber.
        /// </summary>
        private ItemList _itemList;

        /// <summary>
        /// Wires the navigator and builds the grid layout from the dialog template. It returns
        /// false when GetDlgTemplate yields null. The event subscriptions above that check already
        /// stay in place in that case, while sections, child Init calls and the title are skipped.
        /// </summary>
        public bool Init(IGalroVelInfo galroVelInfo, Action<bool> adjustWindowCursor, ItemList itemList)
        {
            _adjustWindowsCursor = adjustWindowCursor;
            _itemList = itemList;
            _listViewNavigator.GalroVelInfo = galroVelInfo;
            _listViewNavigator.Executor = _executor;
            _listViewNavigator.Init(_isProOrEvalProPhaseOrEnterprise, _upgradeOrBuyUri, _windowHandle);
            // Handlers are attached with +=, so a second Init on the same instance would attach
            // them again and every event would run its handler twice.
            _listViewNavigator.OnFilterFiles += FilterFiles;
            _listViewNavigator.OnShowIgnoredFiles += ShowIgnoredFiles;
            _listViewNavigator.DoActionEvent += DoAction;
            _listViewNavigator.ClickCleanSelectedFilesEvent += ClickCleanSelectedFilesButtonAction;
            _listViewNavigator.CanExecuteCleanSelectedFilesEvent += CanExecuteCleanSelectedFiles;
            _listViewNavigator.ClickOrganizeSelectedFilesEvent += ClickOrganizeSelectedFilesButtonAction;
            _listViewNavigator.CanExecuteOrganizeSelectedFilesEvent += CanExecuteOrganizeSelectedFiles;
            _listViewNavigator.ClickStopShowingSelectedFilesEvent += ClickStopShowingSelectedFilesButtonAction;
            _listViewNavigator.GetShowFilesLastAccessedEvent += GetShowFilesLastAccessed;
            _listViewNavigator.ClickResumeShowingSelectedFilesEvent += ClickResumeShowingSelectedFilesButtonAction;
            _listViewNavigator.GetShowIgnoredFilesOnlyEvent += GetShowIgnoredFilesOnly;
            var dlgTemplate = galroVelInfo.GetDlgTemplate();
            if (dlgTemplate == null)
                return false;
            // One grid row per template section. StarRows collects, comma-separated, the indices
            // of sections whose attribute "height" is "fill". For example, fill on sections 1 and
            // 3 gives "1,3", and with no fill sections StarRows stays unset.
            RowCount = dlgTemplate.dlgSections.Count;
            for (int i = 0; i < RowCount; i++)
            {
                var dlgSection = dlgTemplate.dlgSections[i];
                UserSections.Add(new SectionModel(dlgSection, i, _listViewNavigator, this));
                // Count(...) > 0 is true as soon as at least one attribute matches, so several
                // matching attributes on one section still add its index only once.
                if (dlgSection.dlgAttributes.Count(attr => (attr.name == "height" && attr.value == "fill")) > 0)
                {
                    if (string.IsNullOrEmpty(StarRows))
                        StarRows = Convert.ToString(i);
                    else
                        StarRows += "," + Convert.ToString(i);
                }
            }
            // A single stretched column, so every section spans the full width.
            ColumnCount = 1;
            StarColumns = "0";
#region init dlg control about models 
            var bGToolType = galroVelInfo.GetBGToolType();
            // Each child view model is optional, so its Init runs only when one has been assigned.
            CheckBoxActionsViewModel?.Init();
            RadioButtonActionsViewModel?.Init();
            CmdButtonActionsViewModel?.Init();
            ComboBoxActionsViewModel?.Init();
            LabelModels?.Init();
            FileSizeFilterActionsViewModel?.Init();
            // The refresh timer is created only when both the age-range and the visibility view
            // models exist and the tool is not UnprotectedCloud. In every other case
            // AgeRangeViewModel.RefreshListViewTimer is left untouched here.
            if (FilesVisibilityViewModel != null && AgeRangeViewModel != null && bGToolType != BGToolType.UnprotectedCloud)
            {
                // The "all" resource string goes to the timer, the same value the resume handler
                // compares CountOfShowFiles against.
                RefreshListViewTimer refreshListViewTimer = new RefreshListViewTimer(Properties.Resources.NUMERICUPDOWN_INPUT_ALL, AgeRangeViewModel, FilesVisibilityViewModel, ListViewNavigator);
                AgeRangeViewModel.RefreshListViewTimer = refreshListViewTimer;
            }
            // Reset to Collapsed first, so the cloud-only controls become visible solely for
            // UnprotectedCloud.
            UnprotectedCloudVisibility = Visibility.Collapsed;
            if (bGToolType == BGToolType.UnprotectedCloud)
            {
                UnprotectedCloudVisibility = Visibility.Visible;
            }
            else if (CheckBoxActionsViewModel != null)
            {
                // For every tool other than UnprotectedCloud, wipe-on-delete and
                // no-combine-when-zipping start switched on. ClickCleanSelectedFilesButtonAction
                // turns those two options into the Wipe and NotCombine flags.
                CheckBoxActionsViewModel.UseWipeToDeleteFiles = true;
                CheckBoxActionsViewModel.NotCombineWhenZiping = true;
            }
            #endregion
            // Runs last, so the title is read from the GalroVelInfo assigned above.
            InitActionWindowProperties();
            return true;
        }

        [Obfuscation(Exclude = true)]
        public ObservableCollection<SectionModel> UserSections
        {
            get
            {
                if (_userSections == null)
                {
                    _userSections = new ObservableCollection<SectionModel>();
                }
                return _userSections;
            }
        }

        [Obfuscation(Exclude = true)]
        public ActionListViewViewModel ListViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public FilesVisibilityViewModel FilesVisibilityViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public AgeRangeViewModel AgeRangeViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public RadioButtonActionsViewModel RadioButtonActionsViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public PreviewViewModel PreviewViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public CheckBoxActionsViewModel CheckBoxActionsViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public CmdButtonActionsViewModel CmdButtonActionsViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public LabelModels LabelModels { get; set; }

        [Obfuscation(Exclude = true)]
        public ComboBoxActionsViewModels ComboBoxActionsViewModel { get; set; }

        [Obfuscation(Exclude = true)]
        public FileSizeFilterActionsViewModels FileSizeFilterActionsViewModel { get; set; }

        /// <summary>
        /// Running total of entries removed after helper runs. RemoveSelectedFilesInList adds the
        /// length of each removed batch.
        /// </summary>
        public int ProcessedFileNumber { get; set; }

        #region ActionWindow 

        /// <summary>
        /// Refreshes the title from GalroVelInfo. It runs at the end of Init and again after every
        /// child-entry load.
        /// </summary>
        private void InitActionWindowProperties()
        {
            WindowTitle = _listViewNavigator.GalroVelInfo.GetWindowTitle();
        }
        #endregion

        #region Execute tasker
        public Func<Func<Task>, Task> Executor
        {
            get { return _executor; }
            set { _executor = value; }
        }

        /// <summary>
        /// Wraps an action so the page stays locked while it runs. Inside the callback given to
        /// TaskFactoryExtension.StartNewTCS it locks first and then starts the action. The matching
        /// unlock happens in ExecuteCloudInternalTask, either in its continuation or in its catch
        /// block, so each lock taken here is paired with one unlock.
        /// </summary>
        private Task ExecuteCloudTask(Func<Task> action)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                LockPage(true);
                ExecuteCloudInternalTask(tcs, action);
            });
        }

        /// <summary>
        /// The try block catches an exception thrown synchronously by action.Invoke() before any
        /// Task exists. It unlocks the page and faults tcs. Failures of the returned Task reach tcs
        /// through TransferToTCS in the continuation, which also unlocks first.
        /// </summary>
        private void ExecuteCloudInternalTask(TaskCompletionSource<VoidTaskResult> tcs, Func<Task> action)
        {
            try
            {
                action.Invoke().ContinueWithTCSTaskInContext(tcs, task =>
                {
                    LockPage(false);
                    task.TransferToTCS(tcs);
                });
            }
            catch (Exception e)
            {
                LockPage(false);
                // TrySetException does not throw if tcs has already been completed.
                tcs.TrySetException(e);
            }
        }

        /// <summary>
        /// Reference-counted busy state. For the sequence lock, lock, unlock, unlock, the count
        /// goes 0→1→2→1→0. The cursor callback runs only on the first step (with false) and on the
        /// last step (with true), so nested operations do not flicker the cursor.
        /// </summary>
        public void LockPage(bool dolock)
        {
            if (dolock)
            {
                if (_lockCount++ == 0)
                {
                    _adjustWindowsCursor.Invoke(!dolock);
                }
            }
            else
            {
                if (--_lockCount == 0)
                {
                    _adjustWindowsCursor.Invoke(!dolock);
                }
            }
        }

        /// <summary>
        /// Loads the folder's children through the navigator's executor, so the page is locked for
        /// the whole load.
        /// </summary>
        public Task InitListViewContext(ItemList files, int startIndex)
        {
            return _listViewNavigator.Executor.Invoke(delegate ()
            {
                return ListChildEntriesTask(files, startIndex);
            });
        }
        #endregion

        #region folder control

        /// <summary>
        /// Starts LoadChildEntries with the configuration data from GalroVelInfo, which must be a
        /// GalroVelEx for the cast to succeed. In the continuation it refreshes the title, resets
        /// the shown-files counter to "0", recalculates the groups and sets the count text from the
        /// navigator count and the total entry count. Then it completes tcs.
        /// </summary>
        public Task ListChildEntriesTask(ItemList files, int startIndex)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                _listViewNavigator.GalroVelInfo.CurrentFolder.LoadChildEntries(files, startIndex, ((GalroVelEx)_listViewNavigator.GalroVelInfo).GetConfigData()).ContinueWithTCSInContext(tcs, delegate ()
                {
                    InitActionWindowProperties();
                    if (AgeRangeViewModel != null) { AgeRangeViewModel.FilesShowingCount = "0"; }
                    ListViewModel.CalculateGroupInfo();
                    SetShowFilesText(ListViewNavigator.EntriesCount(), _listViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count);
                    // When ActionListView_TypeNotListed(30) is true and a radio-button view model
                    // exists, the recycle option is hidden for this listing.
                    if (ListViewModel.ActionListView_TypeNotListed(30) && ListViewModel.BGTViewModels.RadioButtonActionsViewModel != null)
                    {
                        ListViewModel.BGTViewModels.RadioButtonActionsViewModel.HideRecycleRadiobutton(true);
                    }
                    tcs.TrySetResult();
                });
            });
        }

        /// <summary>
        /// For UnprotectedCloud it sends a go-folder message with no file list to the parent's
        /// files pane. It then calls Unint on the navigator. It always returns true, so closing is
        /// never cancelled here.
        /// </summary>
        public bool ActionWindow_Closing()
        {
            if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                Utils.SendGoFolderToFilesPane(_listViewNavigator.ParentHandle, null);
            }
            _listViewNavigator.Unint();
            return true;
        }

        /// <summary>
        /// Only ClickGoFolderButtonAction calls this, after checking for UnprotectedCloud, a
        /// selection and a parent handle. The casts expect SelectedItem to be a BGTCloudFile whose
        /// Parent is a BGTCloudFolder.
        /// </summary>
        private void SendGoFolder()
        {
            List<string> list = new List<string>();

            list.Add(string.Format("#{0}{1}{2}", (ListViewModel.SelectedItem as BGTCloudFile).PickerId, Utils.SPLIT_GUID, ((ListViewModel.SelectedItem as BGTCloudFile).Parent as BGTCloudFolder).ParseName));

            foreach (IBGTEntry iBGTEntry in ListViewModel.SelectedItems)
            {
                list.Add((iBGTEntry as BGTCloudFile).Id);
            }
            // The selection goes out as an ItemList in a JSON temp file. The file is deleted as
            // soon as SendGoFolderToFilesPane returns.
            ItemList itemList = new ItemList();
            GetSelectedItemList(ref itemList);
            string fileList = Utils.CreateJsonTempFileWithFileList(itemList);
            Utils.SendGoFolderToFilesPane(_listViewNavigator.ParentHandle, fileList);
            File.Delete(fileList);
        }

        /// <summary>
        /// Shows an exclamation box with the window title when nothing is selected and returns
        /// false. Callers simply stop, without a message of their own.
        /// </summary>
        private bool CheckSelectedStatus()
        {
            if (ListViewModel.SelectedItemsCount == 0)
            {
                MessageBox.Show(Properties.Resources.MESSAGE_NOT_SELECT_FILE, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills itemList from the current selection; the caller creates the list and passes it by
        /// ref. Local and recycle-bin files get one spid 0 record per root folder, plus one record
        /// per parent folder holding the files. Cloud files are grouped by parent path, with picker
        /// and parent ids on the record. Selected folders get a spid 0 record plus one record per
        /// directory found by GetFileList. Lookups of file-holding records search only spid != 0,
        /// so they never return a root record with the same name.
        /// </summary>
        private void GetSelectedItemList(ref ItemList itemList, WzBGTCommand wzBGTCommand = WzBGTCommand.Default)
        {
            // With no selection the message box is shown and itemList is left exactly as the
            // caller passed it.
            if (!CheckSelectedStatus())
                return;
            foreach (IBGTEntry selectedItem in ListViewModel.SelectedItems)
            {
                if (selectedItem is BaseBGTFile)
                {
                    // With NotCombine set, .zip and .zipx files are left out, compared after
                    // upper-casing. For example, "a.Zip" becomes ".ZIP" and is skipped.
                    if ((wzBGTCommand & WzBGTCommand.NotCombine) == WzBGTCommand.NotCombine && selectedItem.FullPath != null)
                    {
                        var upper = Path.GetExtension(selectedItem.FullPath).ToUpper();
                        if (upper.Equals(".ZIP") || upper.Equals(".ZIPX"))
                            continue;
                    }
                    if (selectedItem is BGTLocalFile || selectedItem is BGTRBinFile)
                    {
                        // The files under one root are added only when that root's spid 0 record
                        // is first created. Later selected items with the same root find the
                        // record and add nothing, so no file is listed twice.
                        if (itemList.folders.ToList().Find(f => f.name.Equals((selectedItem as BaseBGTFile).RootFolder.FullPath, StringComparison.OrdinalIgnoreCase) && f.spid == 0) == null)
                        {
                            Folder folder = new Folder()
                            {
                                name = (selectedItem as BaseBGTFile).RootFolder.FullPath,
                                spid = 0
                            };
                            itemList.AddFolder(folder);
                            // This inner pass walks the whole selection and adds every file whose
                            // RootFolder.FullPath equals the new root's name, so one outer visit
                            // covers all files of that root.
                            foreach (IBGTEntry file in ListViewModel.SelectedItems)
                            {
                                if ((wzBGTCommand & WzBGTCommand.NotCombine) == WzBGTCommand.NotCombine && selectedItem.FullPath != null)
                                {
                                    var upper = Path.GetExtension(file.FullPath).ToUpper();
                                    if (upper.Equals(".ZIP") || upper.Equals(".ZIPX"))
                                        continue;
                                }
                                if (file is BGTLocalFile || selectedItem is BGTRBinFile)
                                {
                                    var selFile = file as BaseBGTFile;
                                    if (selFile != null && selFile.RootFolder.FullPath == folder.name)
                                    {
                                        // A parent record is reused when its name matches
                                        // case-insensitively. For example, two files under C:\A\B
                                        // share one record, and a file directly under C:\A gets a
                                        // separate record named C:\A.
                                        var jsonFolder = itemList.folders.ToList().Find(f => f.name.Equals(file.Parent.FullPath, StringComparison.OrdinalIgnoreCase) && f.spid != 0);
                                        if (jsonFolder == null)
                                        {
                                            jsonFolder = new Folder()
                                            {
                                                name = selFile.Parent.FullPath,
                                                spid = (int)Utils.PickerId.Local
                                            };
                                            itemList.AddFolder(jsonFolder);
                                        }
                                        if (file is BGTRBinFile)
                                        {
                                            // Recycle-bin files are listed by ParseName with size
                                            // 0 and no dates or ids. Other local files carry their
                                            // name, size, last access and modify times.
                                            jsonFolder.AddFile(new FileItem((file as BGTRBinFile).ParseName, (file as BGTRBinFile).FullPath, 0, null, null));
                                        }
                                        else
                                        {
                                            jsonFolder.AddFile(new FileItem((file as BaseBGTFile).Name, (file as BaseBGTFile).FullPath, (file as BaseBGTFile).Size, (file as BaseBGTFile).LastAccessDate, (file as BaseBGTFile).LastModifiyTime, null, null));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (selectedItem is BGTCloudFile cloudFile)
                    {
                        var spFolder = itemList.folders.ToList().Find(f => f.name.Equals(cloudFile.Parent.FullPath, StringComparison.OrdinalIgnoreCase) && f.spid != 0);
                        var parentFolder = cloudFile.Parent.FullPath;
                        // When FullPath lies deeper than Parent\Name, the entry itself is
                        // rewritten to the first path segment below the parent. For example,
                        // parent "\D\Docs", FullPath "\D\Docs\Sub\f.txt" and Name "f.txt" leave
                        // "\Sub\f.txt", which splits into ["Sub","f.txt"]. Name then becomes "Sub"
                        // and FullPath becomes "\D\Docs\Sub".
                        if (Path.Combine(parentFolder, cloudFile.Name) != cloudFile.FullPath)
                        {
                            var unsplitPath = cloudFile.FullPath.Substring(parentFolder.Length);
                            var splitPath = unsplitPath.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                            cloudFile.Name = splitPath[0];
                            cloudFile.FullPath = Path.Combine(parentFolder, cloudFile.Name);
                        }
                        if (spFolder == null)
                        {
                            // The first cloud file of a parent creates that parent's record, with
                            // the picker id, auth id, item id and parent id from the
                            // BGTCloudFolder. Later files of the same parent are appended to the
                            // existing record.
                            Folder newFolder = new Folder()
                            {
                                name = cloudFile.Parent.FullPath,
                                spid = cloudFile.PickerId,
                                aid = (cloudFile.Parent as BGTCloudFolder).AuthId
                            };
                            newFolder.iid = (cloudFile.Parent as BGTCloudFolder).Id;
                            newFolder.pid = (cloudFile.Parent as BGTCloudFolder).ParentId;
                            newFolder.AddFile(new FileItem(cloudFile.Name, cloudFile.FullPath, cloudFile.Size, cloudFile.LastAccessDate, cloudFile.LastModifiyTime, cloudFile.Id, cloudFile.ParentId));
                            itemList.AddFolder(newFolder);
                        }
                        else
                        {
                            spFolder.AddFile(new FileItem(cloudFile.Name, cloudFile.FullPath, cloudFile.Size, cloudFile.LastAccessDate, cloudFile.LastModifiyTime, cloudFile.Id, cloudFile.ParentId));
                        }
                    }
                }
                else
                {
                    // Anything that is not a BaseBGTFile is treated as a BaseBGTFolder. It gets a
                    // spid 0 marker record, and then its files are added under their own
                    // directories.
                    itemList.AddFolder(new Folder()
                    {
                        name = (selectedItem as BaseBGTFolder).FullPath,
                        spid = 0
                    });
                    foreach (string text in (selectedItem as BaseBGTFolder).GetFileList().ToArray())
                    {
                        // Only paths that start with the folder's path (a case-sensitive prefix
                        // test) and still exist on disk are added, each with size 0 and no ids.
                        if (text.StartsWith((selectedItem as BaseBGTFolder).FullPath) && File.Exists(text))
                        {
                            string directoryName = Path.GetDirectoryName(text);
                            Folder directoryFolder = itemList.folders.ToList().Find(f => f.name.Equals(directoryName, StringComparison.OrdinalIgnoreCase) && f.spid != 0);
                            if (directoryFolder == null)
                            {
                                directoryFolder = new Folder()
                                {
                                    name = directoryName,
                                    spid = ((selectedItem is BGTLocalFolder) ? (int)Utils.PickerId.Local : (selectedItem as BGTCloudFolder).Spid)
                                };
                                directoryFolder.AddFile(new FileItem(Path.GetFileName(text), text, 0, null, null));
                                itemList.AddFolder(directoryFolder);
                            }
                            else
                            {
                                directoryFolder.AddFile(new FileItem(Path.GetFileName(text), text, 0, null, null));
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the helper finishes. For Ignore_Bgtss it only deletes the temp file. In every
        /// other case it works synchronously on the main window's dispatcher: it trims the
        /// selection to the entries that were actually processed, removes them from the lists,
        /// updates the counters, refreshes the list and closes the window once nothing is left.
        /// </summary>
        private void RemoveSelectedFilesInList(string fileListPath, WzBGTCommand cmd = WzBGTCommand.Default)
        {
            if (WzBGTCommand.Ignore_Bgtss == cmd)
            {
                if (File.Exists(fileListPath))
                {
                    File.Delete(fileListPath);
                }
                return;
            }

            BGTActionWindow.MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                IBGTEntry[] entries = ListViewModel.GetSelectedEntries();
                if (File.Exists(fileListPath))
                {
                    // For moves and Organizer runs, the helper writes per-item results back into
                    // the JSON. Items whose result is false are taken out of entries, so they stay
                    // listed.
                    if ((cmd & WzBGTCommand.Move) == WzBGTCommand.Move || _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Organizer)
                    {
                        // Failed items are matched to entries by cloud Id == iid. A failed item
                        // with no matching cloud entry leaves entryList unchanged, because
                        // List.Remove returns false when nothing matches.
                        var entryList = entries.ToList();
                        var itemList = Utils.AnalysisJson(fileListPath);
                        if (itemList != null && itemList.folders != null && itemList.folders.Length != 0)
                        {
                            foreach (var folder in itemList.folders)
                            {
                                var fileItems = folder.items.Where(item => !item.result).ToArray();

                                for (var id = 0; id < fileItems.Length; id++)
                                {
                                    var file = fileItems[id];
                                    var item = entryList.Find(fileItem => fileItem is BGTCloudFile cloudEntry && cloudEntry.Id == file.iid);
                                    entryList.Remove(item);
                                }
                            }
                        }
                        entries = entryList.ToArray();
                    }
                }
                // The temp file is deleted whether or not the results were read from it.
                if (File.Exists(fileListPath))
                {
                    File.Delete(fileListPath);
                }
                // Except for scheduled deletes, a local or recycle-bin batch is reduced to entries
                // whose file no longer exists on disk. Files still present stay listed. Only
                // entries[0] decides whether this check runs.
                if (RadioButtonActionsViewModel?.FileCleaningAction != WzBGTCommand.ScheduleDelete && entries.Length != 0)
                {
                    if (entries[0] is BGTLocalFile || entries[0] is BGTRBinFile)
                    {
                        entries = entries.Where(m => !File.Exists(m.FullPath)).ToArray();
                    }
                }
                // The processed entries leave LastAccessedEntries before the counters are
                // recomputed, so CountFilesNumber sees the reduced set.
                _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries.Remove(entries);
                ProcessedFileNumber += entries.Length;
                CountFilesNumber();

                // RecycleBin, Temporary and ZenlaRoFolder remove the entries straight from
                // Entries. Other tools re-run the navigator's filter so the shown list is rebuilt.
                if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.RecycleBin || _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Temporary
                    || _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.ZenlaRoFolder)
                {
                    _listViewNavigator.GalroVelInfo.CurrentFolder.Entries.Remove(entries);
                }
                else
                {
                    _listViewNavigator.FilterFiles();
                }

                // Closes the window when the navigator reports no entries left.
                if (_listViewNavigator.EntriesCount() == 0)
                {
                    BGTActionWindow.MainWindow.Close();
                }
            }));
        }

        /// <summary>
        /// Runs one helper command for the selection. It collects the items, drops locked files
        /// and, for duplicate-finder tools, asks for confirmation. It then writes the JSON list and
        /// starts the helper with the window handle and flags. It returns silently whenever nothing
        /// is left to send.
        /// </summary>
        private void DoAction(WzBGTCommand cmd)
        {
            ItemList itemList = new ItemList();
            GetSelectedItemList(ref itemList, cmd);
            // An empty list, as left when CheckSelectedStatus finds no selection, ends the action
            // here.
            if (itemList.Count == 0)
            {
                return;
            }
            FilterInvalidFiles(ref itemList, cmd);
            // The locked-file filter or a Cancel can empty every folder record while the records
            // remain, so the file count is checked again.
            if (Utils.GetFilesCountFromItemList(itemList) == 0)
            {
                return;
            }
            string tempFileName = Utils.CreateJsonTempFileWithFileList(itemList, null);
            string sessionPath = _listViewNavigator.GalroVelInfo.GetSessionDataPath();
            // Nothing is started if either the temp file path or the session path is null or
            // empty.
            if (!string.IsNullOrEmpty(tempFileName) && !string.IsNullOrEmpty(sessionPath))
            {
                IntPtr handle = new WindowInteropHelper(BGTActionWindow.MainWindow).Handle;

                if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper
                    || _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
                {
                    // Only these exact values prompt: Delete or Recycle pass false, Wipe passes
                    // true. Combined flags such as Move | Recycle skip the confirmation.
                    if (cmd == WzBGTCommand.Delete || cmd == WzBGTCommand.Recycle)
                    {
                        if (!ConfirmDialog.Show(new WindowWrapper(handle), false))
                        {
                            return;
                        }
                    }
                    else if (cmd == WzBGTCommand.Wipe)
                    {
                        if (!ConfirmDialog.Show(new WindowWrapper(handle), true))
                        {
                            return;
                        }
                    }
                }

                // The WindowHandle flag is always added to cmd. ExpireDays is passed only when a
                // radio-button view model exists.
                string arguments = string.Empty;
                if (RadioButtonActionsViewModel == null)
                {
                    arguments = Utils.CreateWzBGTCommand(_listViewNavigator.GalroVelInfo.GetGuid(), tempFileName, sessionPath, handle.ToString(), WzBGTCommand.WindowHandle | cmd);
                }
                else
                {
                    arguments = Utils.CreateWzBGTCommand(_listViewNavigator.GalroVelInfo.GetGuid(), tempFileName, sessionPath, handle.ToString(), WzBGTCommand.WindowHandle | cmd, RadioButtonActionsViewModel.ExpireDays);
                }

                string windowsAppManagerPath = Utils.GetQuavoTorExecutePath();
                // The page is locked before the helper starts. The third callback unlocks it, the
                // first removes the processed entries, and the second closes the window for
                // duplicate-finder tools.
                LockPage(true);
                Utils.StartProcessInfo(windowsAppManagerPath, arguments, delegate
                {
                    RemoveSelectedFilesInList(tempFileName, cmd);
                },
                delegate
                {
                    if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper
                    || _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
                    {
                        BGTActionWindow.MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            BGTActionWindow.MainWindow.Close();
                        }));
                    }
                }, delegate
                {
                    LockPage(false);
                });
            }
        }

        /// <summary>
        /// Removes locked files from items before the helper runs; ScheduleDelete skips the check
        /// completely. For a locked file the user sees its name and open-handle count. With
        /// apply-to-all set, later locked files are removed without asking. Any choice except
        /// Cancel removes that file. Cancel removes every remaining file from every folder, so
        /// DoAction finds a file count of 0 and stops.
        /// </summary>
        public void FilterInvalidFiles(ref ItemList items, WzBGTCommand cmd)
        {
            bool confirmToAll = false;
            bool deletionStopped = false;
            int fileHandleNumber = 0;

            if (cmd != WzBGTCommand.ScheduleDelete)
            {
                for (int i = 0; i < items.folders.Length; i++)
                {
                    if (deletionStopped) { break; }

                    string folderPath = items.folders[i].name;
                    if (items.folders[i].items.Length != 0)
                    {
                        // Walks each folder from the last index down, so removing item j does not
                        // shift the indices still to be visited.
                        for (int j = items.folders[i].items.Length - 1; j >= 0; j--)
                        {
                            // IsFileLocked also reports the number of open handles through the ref
                            // argument, and the dialog shows that number.
                            if (Utils.IsFileLocked(Path.Combine(folderPath, items.folders[i].items[j].name), ref fileHandleNumber))
                            {
                                if (confirmToAll)
                                {
                                    items.folders[i].RemoveFile(items.folders[i].items[j]);
                                }
                                else
                                {
                                    OverrideConfirmResult result = ConfirmDialog.Show(new WindowWrapper(_windowHandle), items.folders[i].items[j].name, fileHandleNumber);

                                    confirmToAll = result.applyToAll;
                                    if (result.choice == OverrideConfirmResult.Choice.Cancel)
                                    {
                                        deletionStopped = true;
                                        break;
                                    }
                                    else
                                    {
                                        items.folders[i].RemoveFile(items.folders[i].items[j]);
                                    }
                                }
                            }
                        }
                    }
                }
                if (deletionStopped)
                {
                    for (int i = 0; i < items.folders.Length; i++)
                    {
                        if (items.folders[i].items.Length != 0)
                        {
                            for (int j = items.folders[i].items.Length - 1; j >= 0; j--)
                            {
                                items.folders[i].RemoveFile(items.folders[i].items[j]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the preview and acts only while the list shows last-accessed files. It turns the
        /// chosen cleaning action and the checkbox options into flags. For example, Move with wipe
        /// but no shortcuts becomes Move | Wipe | MoveOutOfSandbox. FilesVisibilityViewModel,
        /// RadioButtonActionsViewModel and CheckBoxActionsViewModel must be set. An action value
        /// not listed in the switch does nothing.
        /// </summary>
        public void ClickCleanSelectedFilesButtonAction()
        {
            PreviewViewModel?.Close();
            if (FilesVisibilityViewModel.ShowFilesLastAccessed)
            {
                var cmd = RadioButtonActionsViewModel.FileCleaningAction;
                switch (cmd)
                {
                    case WzBGTCommand.Move:
                        if (CheckBoxActionsViewModel.UseWipeToDeleteFiles && CheckBoxActionsViewModel.ReplaceFilesWithShorcuts)
                        {
                            DoAction(WzBGTCommand.Move | WzBGTCommand.Wipe | WzBGTCommand.Shortcut | WzBGTCommand.MoveOutOfSandbox);
                        }
                        else if (CheckBoxActionsViewModel.UseWipeToDeleteFiles)
                        {
                            DoAction(WzBGTCommand.Move | WzBGTCommand.Wipe | WzBGTCommand.MoveOutOfSandbox);
                        }
                        else if (CheckBoxActionsViewModel.ReplaceFilesWithShorcuts)
                        {
                            DoAction(WzBGTCommand.Move  | WzBGTCommand.Recycle | WzBGTCommand.Shortcut | WzBGTCommand.MoveOutOfSandbox);
                        }
                        else
                        {
                            DoAction(WzBGTCommand.Move  | WzBGTCommand.Recycle | WzBGTCommand.MoveOutOfSandbox);
                        }
                        break;
                    case WzBGTCommand.CType_LC:

                        // The zip-type cases start from Add, or AddAndEncrypt when encryption is
                        // ticked. Wipe replaces Recycle when wipe-on-delete is on, and NotCombine
                        // is added when that option is on.
                        var cType = WzBGTCommand.Add;
                        if (CheckBoxActionsViewModel.EncryptWhenZipping)
                        {
                            cType = WzBGTCommand.AddAndEncrypt;
                        }
                        if (CheckBoxActionsViewModel.UseWipeToDeleteFiles && CheckBoxActionsViewModel.NotCombineWhenZiping)
                        {
                            DoAction(cType | WzBGTCommand.CType_LC | WzBGTCommand.Wipe | WzBGTCommand.NotCombine);
                        }
                        else if (CheckBoxActionsViewModel.UseWipeToDeleteFiles)
                        {
                            DoAction(cType | WzBGTCommand.CType_LC | WzBGTCommand.Wipe);
                        }
                        else if (CheckBoxActionsViewModel.NotCombineWhenZiping)
                        {
                            DoAction(cType | WzBGTCommand.CType_LC | WzBGTCommand.Recycle | WzBGTCommand.NotCombine);
                        }
                        else
                        {
                            DoAction(cType | WzBGTCommand.CType_LC | WzBGTCommand.Recycle);
                        }
                        break;
                    case WzBGTCommand.CType_BM:
                        var cType2 = WzBGTCommand.Add;
                        if (CheckBoxActionsViewModel.EncryptWhenZipping)
                        {
                            cType2 = WzBGTCommand.AddAndEncrypt;
                        }
                        if (CheckBoxActionsViewModel.UseWipeToDeleteFiles && CheckBoxActionsViewModel.NotCombineWhenZiping)
                        {
                            DoAction(cType2 | WzBGTCommand.CType_BM | WzBGTCommand.Wipe | WzBGTCommand.NotCombine);
                        }
                        else if (CheckBoxActionsViewModel.UseWipeToDeleteFiles)
                        {
                            DoAction(cType2 | WzBGTCommand.CType_BM | WzBGTCommand.Wipe);
                        }
                        else if (CheckBoxActionsViewModel.NotCombineWhenZiping)
                        {
                            DoAction(cType2 | WzBGTCommand.CType_BM | WzBGTCommand.Recycle | WzBGTCommand.NotCombine);
                        }
                        else
                        {
                            DoAction(cType2 | WzBGTCommand.CType_BM | WzBGTCommand.Recycle);
                        }
                        break;
                    // A plain delete becomes Wipe when wipe-on-delete is on.
                    case WzBGTCommand.Delete:
                        if (CheckBoxActionsViewModel.UseWipeToDeleteFiles)
                        {
                            DoAction(WzBGTCommand.Wipe);
                        }
                        else
                        {
                            DoAction(WzBGTCommand.Delete);
                        }
                        break;
                    case WzBGTCommand.Recycle:
                        DoAction(WzBGTCommand.Recycle);
                        break;
                    // The ScheduleWipe radio option turns a scheduled delete into a scheduled
                    // wipe.
                    case WzBGTCommand.ScheduleDelete:
                        if (RadioButtonActionsViewModel.ScheduleWipe)
                        {
                            DoAction(WzBGTCommand.ScheduleWipe);
                        }
                        else
                        {
                            DoAction(WzBGTCommand.ScheduleDelete);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the selection to the helper in organize mode. It skips the locked-file filter and
        /// any confirmation, and its second callback does nothing. The completion callback uses the
        /// default command, so only an Organizer tool reads per-item results back from the JSON.
        /// </summary>
        public void ClickOrganizeSelectedFilesButtonAction()
        {
            ItemList itemList = new ItemList();
            GetSelectedItemList(ref itemList);
            if (itemList.Count == 0)
            {
                return;
            }
            foreach (var folder in itemList.folders)
            {
                foreach (var file in folder.items)
                {
                    if (file.created != null)
                    {
                        // Each created time is tagged as UTC and converted to local time before
                        // writing. For example, 10:00 on a machine at UTC+2 is written as 12:00.
                        var dateTime = DateTime.SpecifyKind(file.created.Value, DateTimeKind.Utc);
                        file.created = dateTime.ToLocalTime();
                    }
                }
            }
            string tempFileName = Utils.CreateJsonTempFileWithFileList(itemList, null);
            string sessionPath = _listViewNavigator.GalroVelInfo.GetSessionDataPath();
            if (!string.IsNullOrEmpty(tempFileName) && !string.IsNullOrEmpty(sessionPath))
            {
                IntPtr handle = new WindowInteropHelper(BGTActionWindow.MainWindow).Handle;
                string arguments = Utils.CreateWzBGTCommand(_listViewNavigator.GalroVelInfo.GetGuid(), tempFileName, sessionPath, handle.ToString(), WzBGTCommand.Organize | WzBGTCommand.Window | WzBGTCommand.FullController, 30, false);

                string windowsAppManagerPath = Utils.GetQuavoTorExecutePath();
                LockPage(true);
                Utils.StartProcessInfo(windowsAppManagerPath, arguments, delegate
                {
                    RemoveSelectedFilesInList(tempFileName);
                },
                delegate
                {

                }, delegate
                {
                    LockPage(false);
                });
            }
        }

        /// <summary>
        /// Returns true when no visibility view model exists, so tools without one behave as if
        /// showing last-accessed files.
        /// </summary>
        public bool GetShowFilesLastAccessed()
        {
            return FilesVisibilityViewModel == null || FilesVisibilityViewModel.ShowFilesLastAccessed;
        }

        /// <summary>
        /// Returns false when no visibility view model exists.
        /// </summary>
        public bool GetShowIgnoredFilesOnly()
        {
            return FilesVisibilityViewModel != null && FilesVisibilityViewModel.ShowIgnoredFilesOnly;
        }

        /// <summary>
        /// For the zip-type actions with no-combine on, the button is enabled only if some selected
        /// entry with a path is not .zip or .zipx, because those files would be skipped anyway. For
        /// example, {a.zip, b.ZIPX} disables it and {a.zip, c.txt} enables it. An empty selection,
        /// or a null ActionListView, leaves found true and therefore disables it. In all other
        /// cases ShowFilesLastAccessed decides.
        /// </summary>
        public bool CanExecuteCleanSelectedFiles()
        {
            if (RadioButtonActionsViewModel != null)
            {
                if (RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.CType_LC
                    || RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.CType_BM)
                {
                    if (CheckBoxActionsViewModel.NotCombineWhenZiping)
                    {
                        bool found = true;
                        if (ListViewModel.ActionListView != null)
                        {
                            foreach (var item in ListViewModel.GetSelectedEntries())
                            {
                                if (!string.IsNullOrEmpty(item.FullPath))
                                {
                                    var upper = Path.GetExtension(item.FullPath).ToUpper();
                                    if (!upper.Equals(".ZIP") && !upper.Equals(".ZIPX"))
                                    {
                                        found = false;
                                        break;
                                    }
                                }
                            }
                        }
                        return !found;
                    }
                }
            }
            return FilesVisibilityViewModel.ShowFilesLastAccessed;
        }

        public bool CanExecuteOrganizeSelectedFiles()
        {
            return FilesVisibilityViewModel.ShowFilesLastAccessed;
        }

        /// <summary>
        /// Writes the file counters into _itemList.notificationJsonData. Duplicate-finder tools
        /// count per group: a group whose non-ignored members total more than one adds that total
        /// to fileNumber. A single-member group adds one to ignoredFileNumber, on top of the
        /// IgnoredFileEntries count. Other tools count the non-ignored Entries and all
        /// IgnoredFileEntries.
        /// </summary>
        private void CountFilesNumber()
        {
            if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper || 
                _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
            {
                _itemList.notificationJsonData.fileNumber = 0;
                _itemList.notificationJsonData.ignoredFileNumber = _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count;
                Dictionary<int, int> groupIndexDic = new Dictionary<int, int>();
                foreach (var iBGTEntry in _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries)
                {
                    // The dictionary makes each GroupIndex count once. For example, two
                    // non-ignored members in group 5 add 2 to fileNumber, and a lone member in
                    // group 7 adds 1 to ignoredFileNumber. The casts inside the lambdas expect
                    // every entry in both collections to be a BaseBGTFile.
                    if (iBGTEntry is BaseBGTFile bgtFile && !groupIndexDic.ContainsKey(bgtFile.GroupIndex))
                    {
                        groupIndexDic.Add(bgtFile.GroupIndex,
                            _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries.Where(f => ((f as BaseBGTFile).GroupIndex == bgtFile.GroupIndex) && !(f as BaseBGTFile).Ignored).Count() +
                            _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Where(f => ((f as BaseBGTFile).GroupIndex == bgtFile.GroupIndex) && !(f as BaseBGTFile).Ignored).Count()
                            );
                        if (groupIndexDic[bgtFile.GroupIndex] > 1)
                        {
                            _itemList.notificationJsonData.fileNumber += groupIndexDic[bgtFile.GroupIndex];
                        }
                        else
                        {
                            _itemList.notificationJsonData.ignoredFileNumber += 1;
                        }
                    }
                }
            }
            else
            {
                _itemList.notificationJsonData.fileNumber = _listViewNavigator.GalroVelInfo.CurrentFolder.Entries.Where(f => !f.Ignored).Count();
                _itemList.notificationJsonData.ignoredFileNumber = _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count();
            }
        }

        /// <summary>
        /// Hides the selected entries. For duplicate-finder tools it first runs DoAction with
        /// Ignore_Bgtss, whose completion only deletes the temp file. Local and cloud files are
        /// then flagged Ignored and stored as ignored-file rows. All selected entries are added to
        /// IgnoredFileEntries, including entries that are neither local nor cloud files. Finally
        /// the list is refiltered and the counters are recomputed.
        /// </summary>
        public void ClickStopShowingSelectedFilesButtonAction()
        {
            PreviewViewModel?.Close();
            if (CheckSelectedStatus())
            {
                if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper 
                    || _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
                {
                    DoAction(WzBGTCommand.Ignore_Bgtss);
                }
                IBGTEntry[] entris = ListViewModel.GetSelectedEntries();

                List<IIgnoredFile> localIgnoredFileList = new List<IIgnoredFile>();
                List<IIgnoredFile> cloudIgnoredFileList = new List<IIgnoredFile>();

                foreach (IBGTEntry entry in entris)
                {
                    if (entry is BGTLocalFile localFile)
                    {
                        LocalIgnoredFile localIgnoredFile = new LocalIgnoredFile
                        {
                            FullPath = entry.FullPath,
                            Hash = HashUtils.ComputeSha256Hash(entry.FullPath),
                            LastAccessDate = localFile?.LastAccessDate
                        };
                        entry.Ignored = true;
                        localIgnoredFileList.Add(localIgnoredFile);
                    }
                    else if (entry is BGTCloudFile cloudFile)
                    {
                        CloudIgnoredFile cloudIgnoredFile = new CloudIgnoredFile()
                        {
                            Hash = HashUtils.ComputeSha256Hash(cloudFile.AuthId + cloudFile.Id + cloudFile.ParentId + cloudFile.Name),
                            EntryId = cloudFile.Id,
                            FullPath = cloudFile.FullPath,
                            LastAccessDate = cloudFile.LastAccessDate,
                            AuthId = cloudFile.AuthId,
                            PickerId = cloudFile.PickerId,
                            ParentId = cloudFile.ParentId,
                            NickName = cloudFile.ServiceName
                        };
                        entry.Ignored = true;
                        cloudIgnoredFileList.Add(cloudIgnoredFile);
                    }
                }
                if (localIgnoredFileList.Count > 0)
                {
                    LocalIgnoredFileDAL localIgnoredFileDAL = new LocalIgnoredFileDAL();
                    localIgnoredFileDAL.BatchInsert(localIgnoredFileList);
                }
                if (cloudIgnoredFileList.Count > 0)
                {
                    CloudIgnoredFileDAL cloudIgnoredFileDAL = new CloudIgnoredFileDAL();
                    cloudIgnoredFileDAL.BatchInsert(cloudIgnoredFileList);
                }
                ListViewModel.IsSelectedAll = false;
                _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Add(entris);
                _listViewNavigator.FilterFiles();
                CountFilesNumber();
            }
        }

        public void ClickResumeShowingSelectedFilesButtonAction()
        {
            PreviewViewModel?.Close();
            if (CheckSelectedStatus())
            {
                // && binds tighter than ||, so show-all is chosen when the age range shows the
                // "all" value or when no age-range view model exists.
                if (AgeRangeViewModel != null && AgeRangeViewModel.CountOfShowFiles == Properties.Resources.NUMERICUPDOWN_INPUT_ALL || AgeRangeViewModel == null)
                    _isShowAllFiles = true;
                // Builds delete records that carry only the hash, using the same formulas as the
                // stop-showing handler. It clears Ignored on each selected local or cloud entry
                // and deletes the rows.
                IBGTEntry[] entris = ListViewModel.GetSelectedEntries();
                List<IIgnoredFile> localIgnoredFileList = new List<IIgnoredFile>();
                List<IIgnoredFile> cloudIgnoredFileList = new List<IIgnoredFile>();
                foreach (IBGTEntry entry in entris)
                {
                    if (entry is BGTLocalFile)
                    {
                        LocalIgnoredFile localIgnoredFile = new LocalIgnoredFile
                        {
                            Hash = HashUtils.ComputeSha256Hash(entry.FullPath)
                        };
                        entry.Ignored = false;
                        localIgnoredFileList.Add(localIgnoredFile);
                    }
                    else if (entry is BGTCloudFile cloudFile)
                    {
                        CloudIgnoredFile cloudIgnoredFile = new CloudIgnoredFile
                        {
                            Hash = HashUtils.ComputeSha256Hash(cloudFile.AuthId + cloudFile.Id + cloudFile.ParentId + cloudFile.Name),
                        };
                        entry.Ignored = false;
                        cloudIgnoredFileList.Add(cloudIgnoredFile);
                    }
                }
                if (localIgnoredFileList.Count > 0)
                {
                    LocalIgnoredFileDAL localIgnoredFileDAL = new LocalIgnoredFileDAL();
                    localIgnoredFileDAL.BatchDelete(localIgnoredFileList);
                }
                if (cloudIgnoredFileList.Count > 0)
                {
                    CloudIgnoredFileDAL cloudIgnoredFileDAL = new CloudIgnoredFileDAL();
                    cloudIgnoredFileDAL.BatchDelete(cloudIgnoredFileList);
                }
                int filesShowingCount = 0;
                int accessAgeMin = 0;
                int count = _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count;
                BGTEntries newEntries = new BGTEntries();
                if (AgeRangeViewModel != null)
                {
                    // A non-numeric, zero or show-all count falls back to the full ignored count
                    // and resets FilesShowingCount to "0".
                    if (!int.TryParse(AgeRangeViewModel.FilesShowingCount, out count) || count == 0 || _isShowAllFiles)
                    {
                        if (_isShowAllFiles) { _isShowAllFiles = false; }
                        count = _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count;
                        AgeRangeViewModel.FilesShowingCount = "0";
                    }
                    if (string.IsNullOrEmpty(AgeRangeViewModel.DaysOfAccessedMoreThan))
                        AgeRangeViewModel.DaysOfAccessedMoreThan = AgeRangeViewModel.MinAccessDays.ToString();
                    // The age threshold is clamped into the range from MinAccessDays to
                    // MaxAccessDays. For example, with 1..365, "500" becomes 365 and "0" becomes
                    // 1. A non-numeric string makes Convert.ToInt32 throw.
                    accessAgeMin = Convert.ToInt32(AgeRangeViewModel.DaysOfAccessedMoreThan);
                    accessAgeMin = accessAgeMin > AgeRangeViewModel.MaxAccessDays ? AgeRangeViewModel.MaxAccessDays : accessAgeMin;
                    accessAgeMin = accessAgeMin < AgeRangeViewModel.MinAccessDays ? AgeRangeViewModel.MinAccessDays : accessAgeMin;
                }
                ListViewModel.IsSelectedAll = false;
                // The resumed entries leave IgnoredFileEntries before the remaining ignored
                // entries are listed again, so the view keeps showing ignored files.
                _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Remove(entris);
                foreach (var entry in _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries)
                {
                    // An entry qualifies when its last access is earlier than now minus
                    // accessAgeMin days. A null LastAccessDate makes the comparison false.
                    DateTime currentTime = DateTime.Now.AddDays(-1 * accessAgeMin);
                    if (currentTime > (entry as BaseBGTFile).LastAccessDate && filesShowingCount < count)
                    {
                        newEntries.Add(entry);
                    }
                    // The counter advances for every entry visited, not only for added ones. With
                    // count 3, only the first three remaining entries are examined, even if later
                    // ones would qualify.
                    if (filesShowingCount++ >= count)
                    {
                        break;
                    }
                }

                // Invoke blocks until the dispatcher has replaced the shown entries at Background
                // priority.
                _bgtActionWindowDispatcher.Invoke(() => { _listViewNavigator.GalroVelInfo.CurrentFolder.Entries.Update(newEntries); }, DispatcherPriority.Background);
               

                foreach (var entry in entris)
                {
                    // Resumed entries return to LastAccessedEntries. One already there, matched by
                    // FullPath, only has Ignored cleared; otherwise the entry is added.
                    var existingEntry = _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries.FirstOrDefault(e => e.FullPath == entry.FullPath);
                    if (existingEntry != null)
                    {
                        existingEntry.Ignored = false;
                    }
                    else
                    {
                        _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries.Add(entry);
                    }
                }

                ListViewModel.CalculateGroupInfo();
                SetShowFilesText(newEntries.Count, _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count);

                CountFilesNumber();
            }
        }

        /// <summary>
        /// Rebuilds the shown list from LastAccessedEntries. With an age-range view model, every
        /// entry is first marked Filtered. Then, in collection order, up to count non-ignored
        /// entries older than the threshold are unfiltered. The shown entries replace Entries, and
        /// the text reports shown entries against all non-ignored ones.
        /// </summary>
        public void FilterFiles(object sender, EventArgs args)
        {
            int filesShowingCount = 0;
            int accessAgeMin = 0;
            // Without an age-range view model, count stays at the navigator's entry count and the
            // threshold stays 0 days.
            int count = _listViewNavigator.EntriesCount();
            if (AgeRangeViewModel != null)
            {
                if (!int.TryParse(AgeRangeViewModel.FilesShowingCount, out count) || count == 0 || _isShowAllFiles)
                {
                    if (_isShowAllFiles) { _isShowAllFiles = false; }
                    count = _listViewNavigator.EntriesCount();
                    AgeRangeViewModel.CountOfShowFiles = "0";
                }
                foreach (var entry in _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries)
                {
                    entry.Filtered = true;
                }
                if (string.IsNullOrEmpty(AgeRangeViewModel.DaysOfAccessedMoreThan))
                    AgeRangeViewModel.DaysOfAccessedMoreThan = AgeRangeViewModel.MinAccessDays.ToString();
                accessAgeMin = Convert.ToInt32(AgeRangeViewModel.DaysOfAccessedMoreThan);
                accessAgeMin = accessAgeMin > AgeRangeViewModel.MaxAccessDays ? AgeRangeViewModel.MaxAccessDays : accessAgeMin;
                accessAgeMin = accessAgeMin < AgeRangeViewModel.MinAccessDays ? AgeRangeViewModel.MinAccessDays : accessAgeMin;
            }
            foreach (var entry in _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries)
            {
                bool shouldShow = false;
                DateTime currentTime = DateTime.Now.AddDays(-1 * accessAgeMin);
                if (currentTime > ((entry as BaseBGTFile).LastAccessDate as DateTime?))
                {
                    shouldShow = true;
                }
                // Only entries actually shown advance the counter. For example, with count 2 and
                // E1 old, E2 recent, E3 old, both E1 and E3 are shown and the loop stops.
                if (shouldShow && filesShowingCount < count && !entry.Ignored)
                {
                    entry.Filtered = false;
                    filesShowingCount++;
                }
                if (filesShowingCount >= count)
                {
                    break;
                }
            }

            // This query is lazy and runs inside the dispatcher callback when ToList is called,
            // after the Filtered flags have been set.
            var newEntries = _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries.Where(a => !a.Ignored && !a.Filtered);

            _bgtActionWindowDispatcher.Invoke(() => { _listViewNavigator.GalroVelInfo.CurrentFolder.Entries.Update(new BGTEntries(newEntries.ToList())); }, DispatcherPriority.Background);

            ListViewModel.CalculateGroupInfo();
            SetShowFilesText(_listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries.Count(i => !i.Ignored && !i.Filtered),
                _listViewNavigator.GalroVelInfo.CurrentFolder.LastAccessedEntries.Count(i => !i.Ignored));
        }

        /// <summary>
        /// Short-circuit order matters: CheckSelectedStatus, with its message box, runs only for
        /// UnprotectedCloud, and SendGoFolder runs only with a non-zero parent handle.
        /// </summary>
        public void ClickGoFolderButtonAction()
        {
            if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud && CheckSelectedStatus() && _listViewNavigator.ParentHandle != IntPtr.Zero)
            {
                SendGoFolder();
            }
        }

        #endregion

        #region NotifyChangedViewModel
        /// <summary>
        /// Bound to the view. Like the other properties in this region, it raises Notify only when
        /// the value changes.
        /// </summary>
        private string _windowTitle;

        [Obfuscation(Exclude = true)]
        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    Notify("WindowTitle");
                }
            }
        }

        /// <summary>
        /// Count text for tools other than duplicate finders. Besides Notify it raises
        /// NotifyShowingFilesEvent.
        /// </summary>
        private string _showFiles;

        [Obfuscation(Exclude = true)]
        public string ShowFiles
        {
            get
            {
                return _showFiles;
            }
            set
            {
                if (_showFiles != value)
                {
                    _showFiles = value;
                    Notify("ShowFiles");
                    NotifyShowingFilesEvent?.Invoke();
                }
            }
        }
        /// <summary>
        /// Header text for duplicate-finder tools. Besides Notify it raises
        /// NotifyShowingFilesHeaderEvent.
        /// </summary>
        private string _showFilesHeader;

        [Obfuscation(Exclude = true)]
        public string ShowFilesHeader
        {
            get
            {
                return _showFilesHeader;
            }
            set
            {
                if (_showFilesHeader != value)
                {
                    _showFilesHeader = value;
                    Notify("ShowFilesHeader");
                    NotifyShowingFilesHeaderEvent?.Invoke();
                }
            }
        }
        private Visibility _unprotectedCloudVisibility;

        [Obfuscation(Exclude = true)]
        public Visibility UnprotectedCloudVisibility
        {
            get
            {
                return _unprotectedCloudVisibility;
            }
            set
            {
                if (_unprotectedCloudVisibility != value)
                {
                    _unprotectedCloudVisibility = value;
                    Notify("UnprotectedCloudVisibility");
                }
            }
        }
        #endregion

        /// <summary>
        /// Shows ignored entries instead of last-accessed ones. It takes entries from
        /// IgnoredFileEntries whose last access is older than the clamped threshold, examines at
        /// most count entries in collection order, replaces Entries with them and sets the text
        /// against the total ignored count.
        /// </summary>
        public void ShowIgnoredFiles(object sender, EventArgs args)
        {
            int accessAgeMin = 0;
            int count = _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count;
            BGTEntries newEntries = new BGTEntries();
            if (AgeRangeViewModel != null)
            {
                if (!int.TryParse(AgeRangeViewModel.FilesShowingCount, out count) || count == 0 || _isShowAllFiles)
                {
                    if (_isShowAllFiles) { _isShowAllFiles = false; }
                    count = _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count;
                    AgeRangeViewModel.CountOfShowFiles = "0";
                }
                if (string.IsNullOrEmpty(AgeRangeViewModel.DaysOfAccessedMoreThan))
                    AgeRangeViewModel.DaysOfAccessedMoreThan = AgeRangeViewModel.MinAccessDays.ToString();
                accessAgeMin = Convert.ToInt32(AgeRangeViewModel.DaysOfAccessedMoreThan);
                accessAgeMin = accessAgeMin > AgeRangeViewModel.MaxAccessDays ? AgeRangeViewModel.MaxAccessDays : accessAgeMin;
                accessAgeMin = accessAgeMin < AgeRangeViewModel.MinAccessDays ? AgeRangeViewModel.MinAccessDays : accessAgeMin;
            }
            int newCount = 0;
            int showCount = 0;
            foreach (var entry in _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries)
            {
                DateTime currentTime = DateTime.Now.AddDays(-1 * accessAgeMin);
                if (currentTime > (entry as BaseBGTFile).LastAccessDate && showCount < count)
                {
                    newEntries.Add(entry);
                    newCount++;
                }
                // showCount counts entries examined and newCount counts entries added. With count
                // 3 and only the second entry old enough, the loop stops at showCount 3 with
                // newCount 1.
                if (++showCount >= count)
                {
                    break;
                }
            }
            // Both branches produce newCount, so the text reports the number of entries actually
            // shown.
            showCount = showCount == newCount ? showCount : newCount;

            _bgtActionWindowDispatcher.Invoke(() => { _listViewNavigator.GalroVelInfo.CurrentFolder.Entries.Update(newEntries); }, DispatcherPriority.Background);
            
            ListViewModel.CalculateGroupInfo();
            SetShowFilesText(showCount, _listViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries.Count);
        }

        /// <summary>
        /// Duplicate-finder tools ignore both arguments: they clear ShowFiles and format the header
        /// from the navigator's entry count and byte size, choosing the resource by
        /// GetShowFilesLastAccessed. Other tools format filesCount and filesCountSum into
        /// SHOWING_FILES_COUNT.
        /// </summary>
        public void SetShowFilesText(int filesCount, int filesCountSum)
        {
            if (_listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper
                    || _listViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
            {
                var entriesCount = ListViewNavigator.EntriesCount();
                var entriesSize = ListViewNavigator.EntriesSize();
                ShowFiles = string.Empty;
                if (GetShowFilesLastAccessed())
                {
                    ShowFilesHeader = string.Format(Properties.Resources.SHOWING_DUPLICATES_OCCUPYING, entriesCount, Utils.FormatBytes(entriesSize));
                }
                else
                {
                    ShowFilesHeader = string.Format(Properties.Resources.SHOWING_DUPLICATES_IGNORED, entriesCount);
                }
            }
            else
            {
                ShowFiles = string.Format(Properties.Resources.SHOWING_FILES_COUNT, filesCount, filesCountSum);
            }
        }
    }
}
