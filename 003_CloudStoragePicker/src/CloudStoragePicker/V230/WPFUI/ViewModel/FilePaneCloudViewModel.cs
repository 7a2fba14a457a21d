/*
 * Runs the folder-pane view model for cloud and local folders. It saves preview edits back, either
 * as an upload through PickerManager for up/download pickers or as a local file copy, and opens,
 * adds or deletes selected entries through RootContext callbacks or the recycle bin. Folder
 * listing and start-up run through _executor with a retry strategy, as chains of task
 * continuations that hop back to the UI synchronization context. UpdateStatus sets CurrentFolder
 * and caches _picker. SetAddToZipButtonStatus, CanUnzipToCurrentFolder and the root-page
 * navigation then read that state, so a folder must have been listed or initialised before them.
 */
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V230.WPFUI;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStorageService;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V230.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePicker.V230.WPFUI.Model.WpfCloudFolder>;
using CloudStoragePicker.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Text.RegularExpressions;
#pragma warning disable CS0169      // The field 'xxx' is never used
#pragma warning disable CS0414      // The private field 'xxx' is assigned but its value is never used
#pragma warning disable CS0618      // ‘xxx’ is obsolete: ‘xxx’

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    public partial class FilePaneCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Preview save changes and update cache.
        /// </summary>
        /// <param name="data"></param>
        public void SavePreviewChanges(PreviewSaveData data)
        {
            // Finds the edited file among the current folder's entries by id. First throws when
            // nothing matches, so the file must still be listed in CurrentFolder when the preview
            // is saved.
            var entry = (CurrentFolder.Entries.Where(item => (item as WpfCloudEntry).Entry.Id == data.fileId)).First() as WpfCloudFile;
            var picker = entry.Picker;
            // Decides between two outcomes: overwriting the existing entry, or creating a new file
            // beside it under the new name.
            var isSameName = entry.Entry.Name == data.saveName;

            if (picker.Type == PickerType.CloudUpDownLoadPicker)
            {
                var uploadList = new UploadList(picker);
                if (isSameName)
                {
                    // Same name: the UpdateItem points at the existing cloud entry with Update
                    // status, so the upload replaces that entry's content.
                    UpdateItem item = new UpdateItem(data.path, entry.Entry.Entry, UploadItemStatus.Update);
                    uploadList.Add(item);
                }
                else
                {
                    // New name: the saved file is queued as a new upload into the original file's
                    // parent folder, identified by the parent's id and name.
                    uploadList.Add(data.path, data.saveName, entry.Entry.Parent.Entry.Id, String.Empty, entry.Entry.Parent.Entry.Name);
                }

                // Stays false unless the free-space check passes and Upload itself returns true.
                // It gates both the cache update and the refresh below.
                bool isCheckDiskOk = false;
                try
                {
                    // The callback is cleared for the size query and upload, and restored in the
                    // finally block, so it comes back even when either call throws.
                    PickerManager.Instance.ClearCallback();

                    long needMemoryLength;
                    string tempDestFolder;
                    long diskFreeSpace;

                    // Fills in the bytes the upload needs, the temporary destination folder and
                    // the free space there, which is exactly what the space check below consumes.
                    PickerManager.Instance.GetUploadListFileSize(uploadList, out needMemoryLength, out tempDestFolder, out diskFreeSpace);

                    // The upload runs only when the space check passes. Otherwise isCheckDiskOk
                    // stays false and nothing is cached or refreshed.
                    if (PickerManager.CheckMoveCopyFileSizeFreeSpace(needMemoryLength, tempDestFolder, diskFreeSpace, picker, Owner))
                    {
                        isCheckDiskOk = PickerManager.Instance.Upload(Owner, Resources.UPLOAD_TITLE, Resources.DUPLICATE_FILE_CANCEL, PickerDownloadAndUploadFlags.FLAG_SHOW_PROGRESS | PickerDownloadAndUploadFlags.FLAG_NO_UNC_FILES, uploadList);
                    }
                }
                finally
                {
                    PickerManager.Instance.RestoreCallback();
                }

                if (isCheckDiskOk)
                {
                    // uploadList[0] is the single item queued above. Its entry is wrapped as a
                    // picker file under the original parent, which supplies the id of a newly
                    // created file.
                    var pickerFile = picker.CreatePickerFile(uploadList[0].Entry, entry.Entry.Parent, entry.Entry.Parent.IconImages);
                    // The cache key is the existing entry's ID when the name is unchanged, and the
                    // new picker file's id when the edit was saved under another name.
                    RootContext.AddFileToPreviewItemCache(isSameName, data.path, isSameName ? entry.ID : pickerFile.Id, data.saveName);
                    // While refreshes are delayed, the flag _previewChangeRefreshDelayed records
                    // that one is owed. Otherwise the current folder is relisted and the edited
                    // entry's id is reselected.
                    if (!_delayPreviewChangeRefresh)
                    {
                        string[] selectedItems = { entry.Entry.Id };

                        FolderListAndFocus(CurrentFolder, selectedItems, false, true, null, null);
                    }
                    else
                    {
                        _previewChangeRefreshDelayed = true;
                    }
                }
            }
            else
            {
                try
                {
                    // The watcher is paused so the copy below is not picked up as an external
                    // change. The finally block resumes it even when the copy throws.
                    _fileSystemWatcher.Pause();
                    // The target keeps the original file's directory with the saved name. When the
                    // names match, it is the original file's own path.
                    var newPath = Path.Combine(Path.GetDirectoryName(entry.SystemPath), data.saveName);
                    // The overwrite flag is true, so an existing file with that name is replaced
                    // rather than causing an IOException.
                    File.Copy(data.path, newPath, true);
                    if (!_delayPreviewChangeRefresh)
                    {
                        string[] selectedItems = { entry.Entry.Id };

                        FolderListAndFocus(CurrentFolder, selectedItems, false, true, null, null);
                    }
                    else
                    {
                        _previewChangeRefreshDelayed = true;
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the copy or the refresh start is shown to the user here and
                    // is not rethrown to the caller.
                    FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, e, false);
                }
                finally
                {
                    _fileSystemWatcher.Continue();
                }
            }
        }

  
        /// <summary>
        /// Only entries[0] chooses the branch, so the list must be non-empty and its first item a
        /// WpfCloudFile.
        /// </summary>
        void OpenFiles(List<WpfCloudEntry> entries)
        {
            // The current folder is recorded in the recent list before anything is opened, in
            // every branch.
            FilesSortListBox.AddCurrentFolderToRecent();
            var cloudFile = entries[0] as WpfCloudFile;
            // For up/download pickers, only the first entry is turned into a download list and
            // handed to the host callback as an Open operation. An empty list skips the callback.
            if (cloudFile.Picker.Type == PickerType.CloudUpDownLoadPicker)
            {
                var downloadList = CreateSingleDownloadList(cloudFile);
                if (downloadList.Count > 0)
                {
                    RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Open, downloadList);
                }
            }
            else
            {
                // In a local folder, a single zip file goes through the callback so the host opens
                // the archive. Any other selection is opened file by file from its local
                // SystemPath.
                if (entries.Count == 1 && FilesOpUtils.ValidateZipFile(cloudFile.Entry.Name))
                {
                    var lst = CreateSingleDownloadList(cloudFile);
                    if (lst.Count > 0)
                    {
                        RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Open, lst);
                    }
                }
                else
                {
                    foreach (var item in entries)
                    {
                        var file = item as WpfCloudFile;
                        OpenLocalFile(file.SystemPath);
                    }
                }
            }
        }

        private void AddOpenToZip(DownloadList downloadList)
        {
            FilesSortListBox.AddCurrentFolderToRecent();
            // IsSingleZipSelected comes from SetPropertiesStatus. A single real zip file is
            // opened, and any other selection is added to the archive.
            if (IsSingleZipSelected)
            {
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Open, downloadList);
            }
            else
            {               
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, downloadList);
            }          
        }

        /// <summary>
        /// Convert wildcard to regex
        /// </summary>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private string WildcardToRegex(string pattern)
        {
            // Regex.Escape turns * into \* and ? into \?, and the replacements turn them back into
            // wildcards. For example, "*.t?t" escapes to "\*\.t\?t" and becomes ".*\.t.t". The
            // result has no ^ or $ anchors.
            return Regex.Escape(pattern).
                   Replace("\\*", ".*").
                   Replace("\\?", ".");
        }

        private void SetPropertiesStatus(ListBox filesSortListBox)
        {
            // All flags are recomputed from FilesSortListBox's current selection. With zero items
            // selected, every flag becomes false.
            SelectedItemsCount = FilesSortListBox.SelectedItems.Count;

            IsSingleSelected = SelectedItemsCount == 1 ? true : false;
            HasItemSelected = SelectedItemsCount > 0 ? true : false;

            bool isSingleZipSelected = false;
            if (SelectedItemsCount == 1)
            {
                var item = FilesSortListBox.SelectedItem;

                // Fake entries never count as a zip selection, even when their name passes
                // ValidateZipFile.
                if (item is WpfCloudFile && !(item as WpfCloudFile).IsFake)
                {
                    if (FilesOpUtils.ValidateZipFile((item as WpfCloudFile).Entry.Name))
                    {
                        isSingleZipSelected = true;
                    }
                }
            }
            // Assigned once after the checks, so the flag drops back to false whenever the
            // selection is not exactly one real zip file.
            IsSingleZipSelected = isSingleZipSelected;
        }

        private void SortListBoxFilesItem()
        {
            // The comparer takes the current sort property, direction and date column from
            // RootContext before SetListBoxCustomSort reapplies it to the view.
            _filesSortListBoxComparer.SortPropertyName = RootContext.SortPropertyName;
            _filesSortListBoxComparer.AscendingSort = RootContext.IsAscendingSort;
            _filesSortListBoxComparer.DateName = RootContext.DefaultColumnsDatePropertyName;
            SetListBoxCustomSort();
        }

        public Action RefreshAction()
        {
            // The lambda reads _currentFolder when invoked, not when the delegate is created.
            // Listing failures are swallowed by IgnoreExceptions.
            return () => { FolderList(_currentFolder).IgnoreExceptions(); };
        }

        public Action DeleteAction()
        {
            return () => { DeleteFiles().IgnoreExceptions(); };
        }

        public void MoveDeleteAction(string[] includeFiles, string[] excludeFiles)
        {
             // Fire-and-forget: the returned task is discarded and its exceptions are ignored.
             DeleteMoveFiles(includeFiles, excludeFiles).IgnoreExceptions();
        }

        Task DeleteFiles()
        {
            // Every selected entry is cast to WpfCloudEntry, so the selection must contain only
            // such entries or the cast throws.
            var fileEntries = Array.ConvertAll(FilesSortListBox.GetSelectedEntries(), item => (WpfCloudEntry)item);
            if (fileEntries.Count() != 0)
            {
                // After the recycle-bin move, whose failures are ignored, selection flags are
                // cleared on the UI context. FromCurrentSynchronizationContext requires this to be
                // called from a thread that has one, such as the UI thread.
                return MoveToRecycleBin(fileEntries, CurrentFolder).
                        IgnoreExceptions().
                        ContinueWith(_ => SetSelectedStatusforEntries(false),
                            CancellationToken.None,
                            TaskContinuationOptions.ExecuteSynchronously,
                            TaskScheduler.FromCurrentSynchronizationContext());
            }
            // With nothing selected, an already completed task is returned and nothing is touched.
            return Task.Factory.CompletedTask();
        }

        Task DeleteMoveFiles(string[] includeFiles, string[] excludeFiles)
        {
            // The returned task completes once the filtered entries have been moved to the
            // recycle bin, or at once when the filter leaves nothing.
            return Task.Factory.StartNewTCS<VoidTaskResult>(tcs =>
            {
                // The selection becomes a download list, is narrowed by the include and exclude
                // patterns, and the survivors are wrapped back into pane entries for deletion.
                var list = FilesSortListBox.CreateDownloadListForSelectedEntries();
                var filterDeleteEntryTask = FilterDeleteEntry(list, includeFiles, excludeFiles);

                filterDeleteEntryTask.ContinueWithTCSInContext<VoidTaskResult, DownloadList>(tcs, downloadList =>
                {
                    var fileEntries = GenerateFilteredWpfEntry(downloadList);
                    if (fileEntries.Count() != 0)
                    {
                        // Move failures are ignored. Selection is cleared and the outer task
                        // completes either way.
                        var deleteTask = MoveToRecycleBin(fileEntries, CurrentFolder).IgnoreExceptions();
                        deleteTask.ContinueWithTCS(tcs, () =>
                        {
                            SetSelectedStatusforEntries(false);
                            tcs.TrySetResult();
                        });
                    }
                    else
                    {
                        // The filter removed everything, so the task completes without deleting.
                        tcs.TrySetResult();
                    }
                });
            });
        }

        /// <summary>
        /// Each filtered item is rebuilt as a pane entry: ICloudFolder items become folders and
        /// everything else is wrapped as a file. The parent is null, while the description and
        /// icons come from CurrentFolder and the picker from the item.
        /// </summary>
        WpfCloudEntry[] GenerateFilteredWpfEntry(DownloadList downloadList)
        {
            List<WpfCloudEntry> filteredWpfEntryList = new List<WpfCloudEntry>();
            
            for (int i = 0; i < downloadList.Count; ++i)
            {
                var item = downloadList[i];
                var entry = item.entry;

                if (entry is ICloudFolder)
                {
                    IPickerFolder folder = new CloudPickerFolder(CurrentFolder.Picker.ShortDesc, item.Picker, entry as ICloudFolder, null, CurrentFolder.Entry.IconImages);
                    filteredWpfEntryList.Add(new WpfCloudFolder(folder));
                }
                else
                {
                    IPickerFile file = new CloudPickerFile(CurrentFolder.Picker.ShortDesc, item.Picker, entry as ICloudFile, null, CurrentFolder.Entry.IconImages);
                    filteredWpfEntryList.Add(new WpfCloudFile(file));
                }
            }

            return filteredWpfEntryList.ToArray();
        }

        Task<DownloadList> FilterDeleteEntry(DownloadList list, string[] includes, string[] excludes)
        {
            return Task<DownloadList>.Factory.StartNewTCS<DownloadList>(tcs =>
            {
                DownloadList downLoadList = null, filterList = null;

                // An empty list is returned as-is, without contacting any service.
                if (list.Count > 0)
                {
                    var item1 = list[0];
                    var entry = item1.entry;                    

                    // When the first item asks for folder content, only that folder is used. It is
                    // fetched by id and name, loaded, and expanded recursively under item1.path,
                    // with an empty path when that is null. The expanded items are then filtered
                    // with the last Filter argument true.
                    if (item1.folderContent && entry is ICloudFolder)
                    {
                        var rootFolder = item1.Picker.ServiceInternal.GetFolderById(entry.Id, entry.Name);
                        // Blocks until the folder has loaded while still pumping UI messages, so
                        // the window stays responsive during the wait.
                        TaskExtension.WaitWithMsgPump(rootFolder.Load());

                        var searchFolder = new CloudPickerFolder(null, item1.Picker, rootFolder);
                        var items = new List<DownloadItem>();
                        var content = FolderExpand.ExpandContent(searchFolder, item1.path ?? string.Empty).IgnoreExceptions();
                        // The filtered list is produced in this continuation on the UI context,
                        // once expansion finishes. Expansion errors are ignored.
                        content.ContinueWithTCSInContext(tcs, array =>
                        {
                            items.AddRange(array);
                            downLoadList = new DownloadList(items.ToArray());
                            filterList = PickerManager.Filter(downLoadList, includes, excludes, true);
                            tcs.TrySetResult(filterList);
                        });
                    }
                    else
                    {
                        // Otherwise each item is rebuilt one to one. UserCloudFile and
                        // UserCloudFolder entries are re-fetched from the service by id and name,
                        // other entries are kept, and path and folderContent are carried over.
                        DownloadItem[] tempItems = new DownloadItem[list.Count];
                        for (int i = 0; i < list.Count; ++i)
                        {
                            var item = list[i];
                            ICloudEntry cloudEntry;
                            if (item.entry is UserCloudFile)
                            {
                                // Every item is resolved through the first item's picker service,
                                // not through its own picker.
                                cloudEntry = item1.Picker.ServiceInternal.GetFileById(item.entry.Id, item.entry.Name);
                            }
                            else if (item.entry is UserCloudFolder)
                            {
                                cloudEntry = item1.Picker.ServiceInternal.GetFolderById(item.entry.Id, item.entry.Name);
                            }
                            else
                            {
                                cloudEntry = item.entry;
                            }
                            tempItems[i] = new DownloadItem(item.Picker, cloudEntry, item.path, item.folderContent);
                        }

                        DownloadList tempList = new DownloadList(tempItems);
                        filterList = PickerManager.Filter(tempList, includes, excludes, false);
                        tcs.TrySetResult(filterList);
                    }
                }
                else
                {
                    tcs.TrySetResult(list);
                }
            });
        }
        Task FolderList(WpfCloudFolder folder)
        {
            // A lambda that builds the listing task is passed to _executor together with the retry
            // strategy, rather than a task that is already running.
            return _executor.Invoke(() => FolderListTask(folder), RetryStrategy.Create(true, 3, 500));
        }

        Task FolderListTask(WpfCloudFolder folder)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var listTask = folder.ListAsync(Owner, _linkedCts.Token);
                listTask.ContinueWithTCSTaskInContext(tcs, task =>
                {
                    // Maps the listing outcome onto tcs. Success updates the pane state first;
                    // known missing-folder faults become cancellation; other faults pass through
                    // unchanged.
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            UpdateStatus(folder);
                            tcs.TrySetResult();
                            break;
                        case TaskStatus.Faulted:
                            var baseEx = task.Exception.InnerException;
                            // The check uses CurrentFolder, not the folder being listed. It
                            // applies only when the current folder's IsNotModifiedFile is set.
                            if (CurrentFolder.IsNotModifiedFile)
                            {
                                // A missing folder, or a missing file behind a frequent folder in
                                // an up/download picker, is reported to _filePaneViewModel and
                                // turns the task into a cancellation instead of a fault.
                                if (baseEx is CloudFolderNotFoundException || (folder.Entry is FrequentPickerFolder &&
                                    baseEx is CloudFileNotFoundException && folder.Picker.Type == PickerType.CloudUpDownLoadPicker))
                                {
                                    _filePaneViewModel.MissingFrequentFolders(folder);
                                    tcs.TrySetCanceled();
                                    break;
                                }
                            }
                            // Every other fault is copied onto tcs unchanged, so the caller sees
                            // the original exception.
                            task.TransferToTCS(tcs);
                            break;
                        case TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                    }
                });
            });
        }

        /// <summary>
        /// VirtualFrequentPickerFolder add to tree first and the async to load.
        /// But FilesPane change at first and the FrequentPickerFolder change later.
        /// So FilesPane can not update
        /// This method update FilesPane again.
        /// </summary>
        /// <returns></returns>
        public Task InitFolderContext()
        {
            // After a successful start in a virtual frequent folder, frequent-folder items with no
            // resolved Entry are loaded, and loaded ones are refreshed via LoadAsync(false). This
            // continuation runs on the UI context. The returned task completes when it returns,
            // while the loads it starts are tracked only by workingTcs.
            return _executor.Invoke(() => InitFolderContextTask(), RetryStrategy.Create(true, 3, 500))
                .ContinueWith((task) =>
                {
                    if (task.Status == TaskStatus.RanToCompletion && CurrentFolder.PickerFolder is VirtualFrequentPickerFolder)
                    {
                        var workingTcs = new TaskCompletionSource<VoidTaskResult>();

                        // loadingTasks and taskList are filled side by side, so index i pairs each
                        // load task with its folder in the loop below.
                        var loadingTasks = new List<Task>(FilesSortListBox.Items.Count);
                        var taskList = new List<WpfCloudFolder>(this.FilesSortListBox.Items.Count);
                        foreach (var item in FilesSortListBox.Items)
                        {
                            var entry = (item as WpfCloudEntry).Entry;
                            // Only frequent folders whose underlying Entry is still null need
                            // loading.
                            if (entry is FrequentPickerFolder && entry.Entry == null)
                            {
                                var frequentFolder = item as WpfCloudFolder;
                                taskList.Add(frequentFolder);
                                loadingTasks.Add(frequentFolder.PickerFolder.Load(_linkedCts.Token));
                            }
                        }

                        if (loadingTasks.Count > 0)
                        {
                            Task.Factory.ContinueWhenAllTCSTask(loadingTasks.ToArray(), workingTcs, tasks =>
                            {
                                for (int i = 0; i < tasks.Length; ++i)
                                {
                                    // A load that faulted or was cancelled is skipped. A folder is
                                    // refreshed only when its load ran to completion and
                                    // PickerFolder reports Loaded.
                                    if (tasks[i].Status == TaskStatus.RanToCompletion)
                                    {
                                        if (taskList[i].PickerFolder.Loaded)
                                        {
                                            taskList[i].LoadAsync(false);
                                        }
                                    }
                                }
                                workingTcs.TrySetResult();
                            });
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        Task InitFolderContextTask()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // Waits for _folderTask, then runs on the UI context: sets the folder, builds the
                // breadcrumb and history, expands the tree, lists the folder, and sets selection.
                _folderTask.ContinueWithTCSInContext(tcs, folder =>
                {
                    CurrentFolder = folder;
                    if(folder.Entry is IPickerFolder)
                    {
                        // Passed by ref, so the folder listed below is whatever this call leaves
                        // in the variable. UpdateStatus later makes that value CurrentFolder.
                        ReStructureBreadcrumb(ref folder);
                    }
                    else
                    {
                        // A folder that is not an IPickerFolder gets a breadcrumb holding only the
                        // file-pane root entry.
                        NavigateEntries.Clear();
                        NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);

                        UpdateBreadcrumbBarToolTip();
                    }

                    // The root entry is pushed and the index advanced so the tooltip names it. For
                    // example, after NavigateToFilePaneRootPage sets HistoryIndex to -1 and clears
                    // the list, it becomes 0, pointing at this single entry.
                    HistoryEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
                    HistoryIndex++;
                    BackButtonToolTip = string.Format(Resources.TOOLTIP_BACKTO, HistoryEntries[HistoryIndex].Name);

                    // The tree is expanded down to the folder before the folder itself is listed.
                    // A failure at either step completes tcs through the ContinueWithTCS helpers.
                    ExpandAllLevelTreeView(CurrentFolder).ContinueWithTCS(tcs, () =>
                    {
                        folder.ListAsync(Owner, _linkedCts.Token).ContinueWithTCSInContext(tcs, () =>
                        {
                            UpdateStatus(folder);

                            // Forces item containers to be generated so ContainerFromIndex below
                            // can find the first row.
                            FilesSortListBox.UpdateLayout();

                            if (RootContext.IsAnimation)
                            {
                                _enterFolderAnimation();
                            }

                            // When none of _initSelectItems can be selected, focus goes to the
                            // first row. The null-conditional handles an empty folder, where no
                            // container exists.
                            if (!SelectItems(_initSelectItems))
                            {
                                var item = FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                                item?.Focus();
                            }
                            tcs.TrySetResult();
                        });
                    });
                });
            });
        }

        public Task InitFolderContextWithHistory(WpfCloudFolder[] history)
        {
            return _executor.Invoke(() => InitFolderContextWithHistoryTask(history), RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// Same sequence as InitFolderContextTask, except the breadcrumb is built from the given
        /// history array and the history list and index are left untouched.
        /// </summary>
        Task InitFolderContextWithHistoryTask(WpfCloudFolder[] history)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _folderTask.ContinueWithTCSInContext(tcs, currentFolder =>
                {
                    CurrentFolder = currentFolder;
                    CreateBreadcrumbByWpfCloudFolderArray(history);

                    ExpandAllLevelTreeView(CurrentFolder).ContinueWithTCS(tcs, () =>
                    {
                        currentFolder.ListAsync(Owner, _linkedCts.Token).ContinueWithTCSInContext(tcs, () =>
                        {
                            UpdateStatus(currentFolder);

                            FilesSortListBox.UpdateLayout();

                            if (RootContext.IsAnimation)
                            {
                                _enterFolderAnimation();
                            }

                            if (!SelectItems(_initSelectItems))
                            {
                                var item = FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                                item?.Focus();
                            }

                            tcs.TrySetResult();
                        });
                    });
                });
            });
        }

        Task ExpandAllLevelTreeView(WpfCloudFolder wpfCloudFolder)
        {
            // Lists every folder on the chain from the root down to wpfCloudFolder. The tree items
            // are then expanded along that chain.
            List<WpfCloudFolder> parentList = GetAllParentAndSelf(wpfCloudFolder);
            // The continuation has no status filter, so expansion runs even after a failed
            // listing. It is skipped only when _linkedCts is cancelled.
            return ListAllFolders(parentList, _linkedCts.Token).ContinueWith(temp =>
            {
                FilesTreeView.SetAllExpandItems(parentList);
            }, _linkedCts.Token);
        }

        public void SelectAllTreeItem(List<WpfCloudFolder> parents)
        {
            // Continuing an already completed task in context moves the recursive tree selection
            // onto the UI thread, starting at index 0 of parents. The executor's task is
            // discarded.
            _executor.Invoke(() => Task.Factory.StartNewTCS(tcs =>
            {
                Task.Factory.CompletedTask().ContinueWithTCSInContext(tcs, () =>
                {
                    SelectTreeItemRecursion(tcs, parents, 0, FilesTreeView);
                });
            }), RetryStrategy.Create(false, 0, 500));
        }

    /// <summary>
    /// Update status
    /// </summary>
    /// <returns></returns>
    void UpdateStatus(WpfCloudFolder folder)
        {
            // The tree view is hidden only for ZipFolder pickers.
            TreeViewVisible = folder.Picker.Type != PickerType.ZipFolder;

            CurrentFolder = folder;
            // _picker is cached here and read by SetAddToZipButtonStatus and
            // NavigateToFilePaneRootPage, so this must run before them.
            _picker = CurrentFolder.Picker;

            SetAddToZipButtonStatus();
            SetManageFilesButtonStatus();
            SetListBoxCustomSort();
            SetManageFilePanel();

            SetManageFilesOptions();
            SelectItemInTreeView(false);
            RootViewModel.IsShowUnzipToFolderButton = CanUnzipToCurrentFolder();
        }
        public bool CanUnzipToCurrentFolder()
        {
            // With no current folder, or inside the virtual frequent or shared-files folders,
            // unzipping here is never offered.
            if (null == CurrentFolder)
                return false;
            var folder = CurrentFolder.Entry;
            if (folder is VirtualFrequentPickerFolder || folder is VirtualSharedFilesFolder)
                return false;
            var picker = CurrentFolder.Picker;
            if (null != picker)
            {
                // Creator id 21 never allows it. Ids 13, 52, 54 and 55 refuse at the root, where
                // Parent is null. Ids 53 and 56 refuse one level below the root, where Parent
                // exists but Parent.Parent is null. Otherwise SupportNewFolder decides.
                if (21 == picker.PickerCreatorId)
                    return false;
                if (13 == picker.PickerCreatorId || 52 == picker.PickerCreatorId
                    || 54 == picker.PickerCreatorId || 55 == picker.PickerCreatorId)
                {
                    if (null == folder.Parent) // root
                        return false;
                }
                if (53 == picker.PickerCreatorId || 56 == picker.PickerCreatorId)
                {
                    if (null != folder.Parent && null == folder.Parent.Parent)
                        return false;
                }
            }
            return CurrentFolder.SupportNewFolder;
        }

        /// <summary>
        /// Update breadcrumb bar tooltip
        /// </summary>
        void UpdateBreadcrumbBarToolTip()
        {
            // Joins the entry names with backslashes. For example, entries "Root", "A", "B" give
            // "Root\A\B", and no entries give an empty tooltip.
            string tooltip = string.Empty;
            foreach (var item in _navigateEntries)
            {
                if (tooltip != string.Empty)
                {
                    tooltip += @"\";
                }
                tooltip += item.Name;
            }
            BreadcrumbBarToolTip = tooltip;
        }

        /// <summary>
        /// Set add to zip button status
        /// </summary>
        void SetAddToZipButtonStatus()
        {
            // Add-to-zip is disabled only for a local-folder picker whose current folder has an
            // empty SystemPath.
            if (_picker.Type == PickerType.LocalFolder && CurrentFolder.SystemPath == string.Empty)
            {
                EnableAddToZipButton = false;
            }
            else
            {
                EnableAddToZipButton = true;
            }
        }

        /// <summary>
        /// Set ManageFiles button status
        /// </summary>
        void SetManageFilesButtonStatus()
        {
                EnableManageFilesButton = true;
        }

    /// <summary>
    /// Get ellipse entry
    /// </summary>
    /// <returns>Navigate entry</returns>
    public WpfNavigateEntry GetEllipseEntry()
    {
        // CollapsedEntry is a shared static instance, so membership is tested by that instance.
        // Null means no ellipsis is shown.
        if (!_navigateEntries.Contains(WpfNavigateEntry.CollapsedEntry))
        {
            return null;
        }
        return WpfNavigateEntry.CollapsedEntry;
    }

    /// <summary>
    /// Add EllipseEntry to rear of current navigate entry
    /// </summary>
    /// <param name="content">Content</param>
    public void AddEllipseEntry(object content)
    {
        var naviEntry = content as WpfNavigateEntry;
        // The ellipsis goes right after the given entry. If content is not in the list, IndexOf
        // returns -1 and ++index makes it 0, so it is inserted first.
        int index = _navigateEntries.IndexOf(naviEntry);
        _navigateEntries.Insert(++index, WpfNavigateEntry.CollapsedEntry);
    }

        /// <summary>
        /// Set ListBoxCustomSort
        /// </summary>
        void SetListBoxCustomSort()
        {
            // Skipped when there is no current folder or it is flagged IsNotModifiedFile.
            // Otherwise the comparer is set on the folder's default view and the sort choice is
            // persisted.
            if (CurrentFolder != null && !CurrentFolder.IsNotModifiedFile)
            {
                // will trigger sort on listview.
                ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(CurrentFolder.Entries);
                if (view != null)
                {
                    view.CustomSort = _filesSortListBoxComparer;
                }

                // Stores the sort property as its integer value and the direction as 1 for
                // ascending and 0 for descending.
                PickerRegeditOperationForWPF.SetWpfDefaultSortPropertyAndOrder((int)RootContext.SortPropertyName, RootContext.IsAscendingSort ? 1 : 0, HostApp.GlobalKey);
            }
        }

        /// <summary>
        /// Handle close filepane BreadcrumbBar click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void NavigateToFilePaneRootPage(object sender, EventArgs e)
        {
            // _cts is cancelled at most once: only when it can be cancelled and has not been
            // already.
            if (_cts.Token.CanBeCanceled)
            {
                if (!_cts.Token.IsCancellationRequested)
                {
                    _cts.Cancel();
                }
            }
            NavigateEntries.Clear();
            HistoryEntries.Clear();
            // -1 marks empty history. The next InitFolderContextTask increments it to 0 when it
            // pushes the root entry.
            HistoryIndex = -1;

            PickerRegeditOperationForWPF.SetWpfDefaultSortPropertyAndOrder((int)RootContext.SortPropertyName, RootContext.IsAscendingSort ? 1 : 0, HostApp.GlobalKey);
            // Navigation uses the cached _picker's auth id, so UpdateStatus must have run at least
            // once.
            RootViewModel.NavigateToFilePaneRootView(_picker.PickerAuthId);
        }

        /// <summary>
        /// Back to FilePaneRootPage
        /// </summary>
        /// <param name="isNeedAnimation">Is need animation</param>
        void BackToFilePaneRootPage(bool isNeedAnimation = true)
        {
            // Every pane subscription is removed and the file watcher is disabled before leaving,
            // so this view model stops reacting to notifications once it is off screen.
            FilePaneNotifier.Instance.OnDeletedHandler -= FilePane_OnDeletedHandler;
            FilePaneNotifier.Instance.OnRenamedHandler -= FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnLoadDataTakenEventHandler -= FilePane_OnLoadDataTakenEventHandler;
            UndoContext.OnChange -= new UndoContext.OnChangeEventHandler(this.UndoOnChange);
            _fileSystemWatcher.Changed -= new System.IO.FileSystemEventHandler(this.FileSystemWatcher_EventHandle);
            _fileSystemWatcher.Enable(false);
            // The other file-pane view model gets its manage-file panel set before the back
            // animation starts.
            _filePaneViewModel.SetManageFilePanel(true);
            // The animation is given NavigateToFilePaneRootPage as its completion handler, and it
            // runs only when both RootContext.IsAnimation and isNeedAnimation are true.
            _backButtonAnimation(RootContext.IsAnimation && isNeedAnimation, new EventHandler(NavigateToFilePaneRootPage), false);
        }
    }
}
