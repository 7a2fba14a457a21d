/*
 * Handles entering and reloading folders in the cloud file pane, and dropping items onto a target
 * folder, either from inside the picker or as files from the shell. The public navigation methods
 * pass private task builders to _executor.Invoke with a retry strategy. Each builder waits on
 * _folderTask, sets CurrentFolder, rebuilds the breadcrumb and history, expands the tree view,
 * lists the folder and then calls UpdateStatus to refresh buttons, sorting and panels. Drop
 * handlers choose move or copy from key states and source location and check the target with
 * CanDropToTargetFolder. The transfer itself is queued on the Dispatcher and then navigates
 * through GoDropTargetFolder. The shared state is CurrentFolder, _picker, the breadcrumb list,
 * HistoryEntries/HistoryIndex and the _cts/_linkedCts tokens.
 */
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V225.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePicker.V225.WPFUI.Model.WpfCloudFolder>;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.Properties;
using CloudStoragePicker.V225.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStorageService;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
        public partial class FilePaneCloudViewModel : FilePaneViewModelBase
        {
                /// <summary>
                ///     內部每個項目轉成downloadList item的處理
                /// </summary>
                /// <param name="list">downloadList</param>
                /// <param name="includes">要包含的擴展名</param>
                /// <param name="excludes">要排除的擴展名</param>
                private Task<DownloadList> FilterDeleteEntry(DownloadList list, string[] includes, string[] excludes)
                {
                        // The result comes from a TaskCompletionSource rather than a return value,
                        // so the folder branch can finish it later from an asynchronous
                        // continuation.
                        return Task<DownloadList>.Factory.StartNewTCS(tcs =>
                        {
                                DownloadList filterList = null;
                                if (list.Count > 0)
                                {
                                        // Only the first item picks the branch. When it is a
                                        // folder-content item holding an ICloudFolder, the whole
                                        // result comes from expanding that folder, and the
                                        // remaining items of the list are not read.
                                        var downloadItem = list[0];
                                        var item = downloadItem.entry;
                                        // 當子目錄展開時, 第0個是個folder
                                        if (downloadItem.folderContent && item is ICloudFolder)
                                        {
                                                // 在FileMove時會是不完整的ICloudEntry物件, 這裡轉成正規的ICloudEntry物件
                                                var curFolder = downloadItem.Picker.ServiceInternal.GetFolderById(item.Id, item.Name);
                                                // Blocks until the re-fetched folder has loaded, so
                                                // ExpandContent starts from a loaded folder.
                                                curFolder.Load().WaitWithMsgPump();

                                                DownloadList downLoadList = null;
                                                var items = new List<DownloadItem>();
                                                // Expansion starts at a CloudPickerFolder wrapping
                                                // the reloaded folder. A null path on the item
                                                // becomes the empty string.
                                                FolderExpand.ExpandContent(new CloudPickerFolder(null, downloadItem.Picker, curFolder, null, null), downloadItem.path ?? string.Empty)
                                                    .IgnoreExceptions()
                                                    .ContinueWithTCSInContext(tcs, array =>
                                                    {
                                                            // The expanded items are filtered with true as the
                                                            // last flag, while the plain branch below passes
                                                            // false.
                                                            items.AddRange(array);
                                                            downLoadList = new DownloadList(items.ToArray());
                                                            filterList = PickerManager.Filter(downLoadList, includes, excludes, true);
                                                            tcs.TrySetResult(filterList);
                                                    });
                                                // Returning here leaves tcs to be completed by the
                                                // ExpandContent continuation, not by this outer
                                                // lambda.
                                                return;
                                        }

                                        //一般entry
                                        var dItems = new DownloadItem[list.Count];
                                        // Each item is rebuilt. UserCloudFile and UserCloudFolder
                                        // entries are fetched again by Id and Name through the
                                        // first item's picker service, and any other entry type is
                                        // kept as it is. Each rebuilt item keeps its own Picker,
                                        // path and folderContent flag.
                                        for (var i = 0; i < list.Count; i++)
                                        {
                                                var item2 = list[i];
                                                ICloudEntry entry;
                                                if (item2.entry is UserCloudFile)
                                                {
                                                        entry = downloadItem.Picker.ServiceInternal.GetFileById(item2.entry.Id, item2.entry.Name);
                                                }
                                                else if (item2.entry is UserCloudFolder)
                                                {
                                                        entry = downloadItem.Picker.ServiceInternal.GetFolderById(item2.entry.Id, item2.entry.Name);
                                                }
                                                else
                                                {
                                                        entry = item2.entry;
                                                }
                                                dItems[i] = new DownloadItem(item2.Picker, entry, item2.path, item2.folderContent);
                                        }
                                        var downloadList = new DownloadList(dItems);
                                        filterList = PickerManager.Filter(downloadList, includes, excludes, false);
                                        tcs.TrySetResult(filterList);
                                }
                                else
                                {
                                        // filterList is still null here, so an empty input list
                                        // completes with a null result, not an empty DownloadList.
                                        tcs.TrySetResult(filterList);
                                }
                        });
                }

                private Task FolderList(WpfCloudFolder folder)
                {
                        // Runs FolderListTask through _executor with RetryStrategy.Create(true, 3,
                        // 500), the same arguments the init methods below use.
                        return _executor.Invoke(() => FolderListTask(folder), RetryStrategy.Create(true, 3, 500));
                }

                // for CloudListControl的ListAsync使用
                private Task FolderListTask(WpfCloudFolder folder)
                {
                        return Task.Factory.StartNewTCS(tcs =>
                        {
                                // 這邊取消的話會直接回前一頁
                                folder.ListAsync(Owner, _linkedCts.Token).ContinueWithTCSTaskInContext(tcs, task =>
                                {
                                        // The listing task's final status decides the returned
                                        // task. Success refreshes the pane through UpdateStatus,
                                        // cancellation cancels it, and a fault propagates unless
                                        // it is treated as a missing folder.
                                        switch (task.Status)
                                        {
                                                case TaskStatus.RanToCompletion:
                                                        UpdateStatus(folder);
                                                        tcs.TrySetResult();
                                                        break;
                                                case TaskStatus.Faulted:
                                                        // Only the first inner exception of the aggregate is
                                                        // examined.
                                                        var exception = task.Exception.InnerException;
                                                        // The missing-folder check runs only when
                                                        // CurrentFolder.IsNotModifiedFile is true, and it
                                                        // reads CurrentFolder, not the folder being listed.
                                                        if (CurrentFolder.IsNotModifiedFile)
                                                        {
                                                                // Because && binds tighter than ||, this reads as:
                                                                // folder not found, or (frequent entry and file not
                                                                // found and Frequent picker). In either case the
                                                                // folder is reported through MissingFrequentFolders
                                                                // and the task is cancelled instead of faulted.
                                                                if (exception is CloudFolderNotFoundException ||
                                                                    folder.Entry is FrequentPickerFolder && exception is CloudFileNotFoundException && folder.Picker.Type == PickerType.Frequent)
                                                                {
                                                                        _filePaneViewModel.MissingFrequentFolders(folder);
                                                                        tcs.TrySetCanceled();
                                                                        break;
                                                                }
                                                        }

                                                        // Every other fault is moved onto tcs, so the
                                                        // executor and callers see the original exception.
                                                        task.TransferToTCS(tcs);
                                                        break;
                                                case TaskStatus.Canceled:
                                                        tcs.TrySetCanceled();
                                                        break;
                                        }
                                });
                        });
                }

                public Task InitFolderContext()
                {
                        // The continuation runs on the synchronization context that is current
                        // when InitFolderContext is called. It does extra work only after a
                        // successful init whose current folder is a VirtualFrequentPickerFolder.
                        return _executor.Invoke(() => InitFolderContextTask(), RetryStrategy.Create(true, 3, 500)).ContinueWith(task =>
                        {
                                if (task.Status == TaskStatus.RanToCompletion)
                                {
                                        if (CurrentFolder.PickerFolder is VirtualFrequentPickerFolder)
                                        {
                                                // frequentTcs is completed by the ContinueWhenAll
                                                // callback but is not returned, so the task from
                                                // InitFolderContext finishes without waiting for
                                                // these loads.
                                                var frequentTcs = new TaskCompletionSource<VoidTaskResult>();
                                                var virtualFolders = new List<Task>(FilesSortListBox.Items.Count);
                                                var gotoRealFolders = new List<WpfCloudFolder>(FilesSortListBox.Items.Count);

                                                // Each item is cast to WpfCloudEntry. Frequent
                                                // folders with no underlying Entry are collected,
                                                // and gotoRealFolders and virtualFolders are filled
                                                // in step, so result i belongs to
                                                // gotoRealFolders[i].
                                                foreach (var item in FilesSortListBox.Items)
                                                {
                                                        var frequentEntry = (item as WpfCloudEntry).Entry;
                                                        if (frequentEntry is FrequentPickerFolder && frequentEntry.Entry == null)
                                                        {
                                                                var folder = item as WpfCloudFolder;
                                                                gotoRealFolders.Add(folder);
                                                                virtualFolders.Add(folder.PickerFolder.Load(_linkedCts.Token));
                                                        }
                                                }
                                                if (virtualFolders.Count > 0)
                                                {
                                                        Task.Factory.ContinueWhenAllTCSTask(virtualFolders.ToArray(), frequentTcs, real =>
                                                        {
                                                                // For each load that ran to completion and left
                                                                // PickerFolder.Loaded set, LoadAsync(false) is
                                                                // started and not awaited.
                                                                for (var i = 0; i < real.Length; i++)
                                                                {
                                                                        if (real[i].Status == TaskStatus.RanToCompletion)
                                                                        {
                                                                                if (gotoRealFolders[i].PickerFolder.Loaded)
                                                                                {
                                                                                        gotoRealFolders[i].LoadAsync(false);
                                                                                }
                                                                        }
                                                                        else if (real[i].Status == TaskStatus.Faulted)
                                                                        {
                                                                                var exception = real[i].Exception.InnerException as CloudFolderNotFoundException;
                                                                        }
                                                                }
                                                                frequentTcs.TrySetResult();
                                                        });
                                                }
                                        }
                                }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                }

                private Task InitFolderContextTask()
                {
                        // The steps run strictly in order: wait for _folderTask, set
                        // CurrentFolder, rebuild the breadcrumb, record history, expand the tree,
                        // list the folder, then select or focus.
                        return Task.Factory.StartNewTCS(tcs =>
                        {
                                // 真正要listasync的folder
                                _folderTask.ContinueWithTCSInContext(tcs, folder =>
                                {
                                        CurrentFolder = folder;
                                        // Picker folders rebuild the breadcrumb through
                                        // ReStructureBreadcrumb, which receives folder by ref and
                                        // can replace the folder listed below. Any other entry
                                        // resets the breadcrumb to the root entry alone.
                                        if (folder.Entry is IPickerFolder)
                                        {
                                                ReStructureBreadcrumb(ref folder);
                                        }
                                        else
                                        {
                                                NavigateEntries.Clear();
                                                NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
                                                UpdateBreadcrumbBarToolTip();
                                        }

                                        // The root entry is appended and HistoryIndex advanced, so
                                        // the back tooltip names the entry at the new index. For
                                        // example, after NavigateToFilePaneRootPage leaves an
                                        // empty history at -1, the root entry lands at index 0 and
                                        // the index becomes 0.
                                        HistoryEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
                                        HistoryIndex++;
                                        BackButtonToolTip = string.Format(Resources.TOOLTIP_BACKTO, HistoryEntries[HistoryIndex].Name);

                                        // ListAsync is chained inside the tree-expansion
                                        // continuation, so the listing starts only after the tree
                                        // has been expanded.
                                        ExpandAllLevelTreeView().ContinueWithTCS(tcs, () =>
                                        {
                                                folder.ListAsync(Owner, _linkedCts.Token).ContinueWithTCSInContext(tcs, () =>
                                                {
                                                        UpdateStatus(folder);
                                                        // The layout is forced here so that
                                                        // ContainerFromIndex(0) below can find a generated
                                                        // container to focus.
                                                        FilesSortListBox.UpdateLayout();
                                                        if (RootContext.IsAnimation)
                                                        {
                                                                _enterFolderAnimation();
                                                        }
                                                        // When none of _initSelectItems can be selected,
                                                        // keyboard focus goes to the first list item if its
                                                        // container exists.
                                                        if (!SelectItems(_initSelectItems))
                                                        {
                                                                (FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
                                                        }
                                                        tcs.TrySetResult();
                                                });
                                        });
                                });
                        });
                }

                // Notes: 沒有reentry的機制, 必須要等到回應有回來
                public Task InitFolderContextWithHistory(WpfCloudFolder[] history)
                {
                        // Uses the same retry wrapping as InitFolderContext, but has no
                        // frequent-folder follow-up afterwards.
                        return _executor.Invoke(() => InitFolderContextWithHistoryTask(history), RetryStrategy.Create(true, 3, 500));
                }

                private Task InitFolderContextWithHistoryTask(WpfCloudFolder[] history)
                {
                        return Task.Factory.StartNewTCS(tcs =>
                        {
                                // 真正要listasync的folder
                                _folderTask.ContinueWithTCSInContext(tcs, currentFolder =>
                                {
                                        CurrentFolder = currentFolder;
                                        // The breadcrumb is built from the given history array.
                                        // Unlike InitFolderContextTask, HistoryEntries,
                                        // HistoryIndex and the back tooltip are left unchanged.
                                        CreateBreadcrumbByWpfCloudFolderArray(history);

                                        ExpandAllLevelTreeView().ContinueWithTCS(tcs, () =>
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
                                                                (FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
                                                        }
                                                        tcs.TrySetResult();
                                                });
                                        });
                                });
                        });
                }

                private Task ExpandAllLevelTreeView()
                {
                        // Gathers CurrentFolder and all its ancestors, lists them, then expands
                        // the same chain in FilesTreeView. The expansion runs whatever the listing
                        // outcome was, but is skipped if _linkedCts is cancelled before it starts.
                        var parentList = GetAllParentAndSelf(CurrentFolder);
                        return ListAllFolders(parentList, _linkedCts.Token).ContinueWith(_ => { FilesTreeView.SetAllExpandItems(parentList); }, _linkedCts.Token);
                }

                public void SelectAllTreeItem(List<WpfCloudFolder> parents)
                {
                        // The work is queued through _executor with no retries and moved onto the
                        // context through an already completed task. SelectTreeItemRecursion then
                        // walks parents from index 0 and finishes tcs. The returned task is
                        // discarded.
                        _executor.Invoke(() => Task.Factory.StartNewTCS(tcs =>
                        {
                                Task.Factory.CompletedTask().ContinueWithTCSInContext(tcs, () => { SelectTreeItemRecursion(tcs, parents, 0, FilesTreeView); });
                        }), RetryStrategy.Create(false, 0, 500));
                }

                private void UpdateStatus(WpfCloudFolder folder)
                {
                        // The tree view is hidden only for Intelligent pickers.
                        TreeViewVisible = !(folder.Picker.Type == PickerType.Intelligent);
                        // CurrentFolder and _picker are set before the Set* helpers, because those
                        // helpers read them (SetAddToZipButtonStatus reads both).
                        CurrentFolder = folder;
                        _picker = CurrentFolder.Picker;
                        SetAddToZipButtonStatus();
                        SetManageFilesButtonStatus();
                        SetListBoxCustomSort();
                        SetManageFilePanel();
                        SetManageFilesOptions();
                        SelectItemInTreeView(false);
                        RootViewModel.IsShowUnzipToFolderButton = CanUnzipToCurrentFolder();
                }

                // cloud端取得result是否為非virtual folder, 是否為可解壓縮
                public bool CanUnzipToCurrentFolder()
                {
                        // The checks run in order, and the first one that fails returns false.
                        // Virtual frequent and shared-files folders and micrsoftzip pickers are
                        // rejected, and anything else follows SupportNewFolder.
                        if (!CheckCurrentFolderAvailable())
                        {
                                return false;
                        }
                        if (CurrentFolder.Entry is VirtualFrequentPickerFolder || CurrentFolder.Entry is VirtualSharedFilesFolder)
                        {
                                return false;
                        }
                        if (CurrentFolder.Picker != null && CurrentFolder.Picker.PickerCreatorId == Convert.ToInt32(PickerId.micrsoftzip))
                        {
                                //無法解壓縮到microsoftzip
                                return false;
                        }
                        // A folder counts as an unzip target exactly when it allows creating a new
                        // folder.
                        return CurrentFolder.SupportNewFolder;
                }

                private void UpdateBreadcrumbBarToolTip()
                {
                        // Joins the breadcrumb names with backslashes, so entries A, B, C give
                        // A\B\C. The separator is added only once the text is non-empty, so an
                        // empty first name followed by B gives just B.
                        var tooltip = string.Empty;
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

                private void SetAddToZipButtonStatus()
                {
                        // Disabled only at the Computer picker's top level, where SystemPath is
                        // empty. For example, a Computer folder with SystemPath "" disables the
                        // button, while any LocalDisk folder enables it.
                        EnableAddToZipButton = !(_picker.Type == PickerType.Computer && CurrentFolder.SystemPath == string.Empty);
                }

                private void SetManageFilesButtonStatus()
                {
                        EnableManageFilesButton = true;
                }

                public WpfNavigateEntry GetEllipseEntry()
                {
                        // Returns the shared CollapsedEntry while it is present in the breadcrumb
                        // list, and null otherwise.
                        if (!_navigateEntries.Contains(WpfNavigateEntry.CollapsedEntry))
                        {
                                return null;
                        }
                        return WpfNavigateEntry.CollapsedEntry;
                }

                public void AddEllipseEntry(object content)
                {
                        var entry = content as WpfNavigateEntry;
                        // Inserts CollapsedEntry directly after the given entry. If IndexOf
                        // reports -1, because content is not a WpfNavigateEntry or not in the
                        // list, the insert goes to position 0.
                        var index = _navigateEntries.IndexOf(entry);
                        _navigateEntries.Insert(index + 1, WpfNavigateEntry.CollapsedEntry);
                }

                private void SetListBoxCustomSort()
                {
                        if (CurrentFolder != null)
                        {
                                // Custom sorting applies only when IsNotModifiedFile is false. The
                                // default view is cast directly to ListCollectionView, so a view
                                // of another type throws, while a null view is skipped.
                                if (!CurrentFolder.IsNotModifiedFile)
                                {
                                        var folderView = (ListCollectionView)CollectionViewSource.GetDefaultView(CurrentFolder.Entries);
                                        if (folderView != null)
                                        {
                                                folderView.CustomSort = _filesSortListBoxComparer;
                                        }
                                        // Persists the current sort property and direction under
                                        // HostApp.GlobalKey, with 1 for ascending and 0 for
                                        // descending.
                                        PickerRegeditOperationForWPF.SetWpfDefaultSortPropertyAndOrder((int)RootContext.SortPropertyName, RootContext.IsAscendingSort ? 1 : 0, HostApp.GlobalKey);
                                }
                        }
                }

                public void NavigateToFilePaneRootPage(object sender, EventArgs e)
                {
                        // _cts is cancelled only if its token can be cancelled and cancellation
                        // has not already been requested.
                        if (_cts.Token.CanBeCanceled)
                        {
                                if (!_cts.Token.IsCancellationRequested)
                                {
                                        _cts.Cancel();
                                }
                        }
                        NavigateEntries.Clear();
                        HistoryEntries.Clear();
                        // -1 puts history back to empty, so the next InitFolderContextTask
                        // increments it to 0 for the root entry.
                        HistoryIndex = -1;

                        PickerRegeditOperationForWPF.SetWpfDefaultSortPropertyAndOrder((int)RootContext.SortPropertyName, RootContext.IsAscendingSort ? 1 : 0, HostApp.GlobalKey);
                        // The root view is chosen by the current picker's PickerAuthId, so _picker
                        // must already be set.
                        RootViewModel.NavigateToFilePaneRootView(_picker.PickerAuthId);
                }

                private void BackToFilePaneRootPage(bool isNeedAnimation = true)
                {
                        // The pane stops listening for deletes, renames, undo changes and
                        // file-system changes before the back animation starts.
                        FilePaneNotifier.Instance.OnDeletedHandler -= FilePane_OnDeletedHandler;
                        FilePaneNotifier.Instance.OnRenamedHandler -= FilePane_OnRenamedHandler;
                        UndoContext.OnChange -= UndoOnChange;
                        _fileSystemWatcher.Changed -= FileSystemWatcher_EventHandle;
                        _fileSystemWatcher.Enable(false);
                        _filePaneViewModel.SetManageFilePanel(true);
                        // Animates only when both RootContext.IsAnimation and isNeedAnimation are
                        // true. NavigateToFilePaneRootPage is passed as the handler for the
                        // animation.
                        _backButtonAnimation(RootContext.IsAnimation && isNeedAnimation, NavigateToFilePaneRootPage, false);
                }

                public DragDropEffects InternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
                {
                        // A null result means the data object carries no picker-internal drag
                        // source, so the drop is refused.
                        var objRes = WpfDragDropHelper.GetDragSource((System.Runtime.InteropServices.ComTypes.IDataObject)dataObject);
                        if (objRes == null)
                        {
                                return DragDropEffects.None;
                        }

                        var downloadList = objRes.DragItems;
                        var sourceFolder = objRes.DragItemsParent;
                        if (!CanDropToTargetFolder(downloadList, targetFolder))
                        {
                                return DragDropEffects.None;
                        }
                        string[] successfulFileIds = null;
                        // Ctrl forces a copy. Shift asks for a move only when the source allowed
                        // Move.
                        var copyIsDown = (dragArgs.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
                        var bMoveIsDown = (dragArgs.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey && (dragArgs.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move;

                        // A move needs no Ctrl, a known source parent, and either the same auth id
                        // as the target (checked on the first item only) or Shift. For example, a
                        // plain drag within one account moves, and a drag to another account
                        // copies unless Shift is held.
                        var isMove = !copyIsDown &&
                                     (downloadList[0].pickerAuthId == targetFolder.Picker.PickerAuthId || bMoveIsDown) &&
                                     sourceFolder != null;

                        // The transfer is queued with BeginInvoke, so this handler returns its
                        // effect at once. successfulFileIds is filled later inside the lambda
                        // through the out parameter.
                        if (Dispatcher != null)
                        {
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                        // fCancel starts as true, so an exception or an empty list
                                        // counts as cancelled.
                                        var fCancel = true;
                                        try
                                        {
                                                if (downloadList.Count > 0)
                                                {
                                                        fCancel = !WPFPickerManager.Instance.MoveCopyFile(Owner, downloadList, targetFolder.Entry, isMove, MoveCopyOptions.AutoRename, out successfulFileIds, RootContext, targetFolder.Entry);
                                                }
                                        }
                                        catch (Exception e)
                                        {
                                                // Errors whose InnerException is a no-network or
                                                // connect-failure exception are not shown. Every
                                                // other error is displayed.
                                                if (!(e.InnerException is CloudNoNetworkConnnectionException) && !(e.InnerException is CloudConnectFailureException))
                                                {
                                                        FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, e);
                                                }
                                        }
                                        // Only after a move that was not cancelled are the moved
                                        // entries removed from the source folder's contents.
                                        if (isMove && !fCancel && sourceFolder != null)
                                        {
                                                sourceFolder.ClearDeletedEntry(downloadList);
                                        }
                                        GoDropTargetFolder(targetFolder, fCancel, successfulFileIds);
                                }), null);
                        }
                        // The data object is marked Move or Copy to match isMove. The returned
                        // effect is None for a move and Copy for a copy.
                        WpfDragDropHelper.SetShellRelatedProtocolData((System.Runtime.InteropServices.ComTypes.IDataObject)dataObject, isMove ? DragDropEffects.Move : DragDropEffects.Copy);
                        return isMove ? DragDropEffects.None : DragDropEffects.Copy;
                }

                private void GoDropTargetFolder(WpfCloudFolder targetFolder, bool fCancel, string[] successfulFileIds)
                {
                        // A sub-library target is replaced by its DefaultFolder, which is loaded
                        // with all its parents by a blocking Wait on the calling thread and
                        // wrapped in a FakePickerFolder. hideContent then sends navigation by
                        // path.
                        var generalLib = targetFolder.Entry.Entry as ISubLibrary;
                        var hideContent = false;
                        if (generalLib != null)
                        {
                                var defaultFolder = generalLib.DefaultFolder;
                                defaultFolder.LoadWithAllParent().Wait();
                                targetFolder = new WpfCloudFolder(new FakePickerFolder(targetFolder.Entry.Picker.ShortDesc, targetFolder.Entry.Picker, defaultFolder, targetFolder.Entry.IconImages), default(CancellationToken));
                                hideContent = true;
                        }
                        // Dropping onto the folder already shown relists it and focuses the
                        // transferred ids, without changing the selection.
                        if (CurrentFolder == targetFolder)
                        {
                                FolderListAndFocus(CurrentFolder, successfulFileIds);
                                return;
                        }
                        // 去掉已選取項目
                        SetSelectedStatusforEntries(false);
                        // A cancelled or failed transfer relists the current folder with nothing
                        // to focus.
                        if (fCancel)
                        {
                                FolderListAndFocus(CurrentFolder, null);
                                return;
                        }
                        // The pane navigates only when at least one id succeeded. Ordinary targets
                        // are opened by folder Id, and sub-library default folders by path.
                        if (successfulFileIds != null && successfulFileIds.Length > 0)
                        {
                                if (!hideContent)
                                {
                                        NavigateToFolder(targetFolder, targetFolder.Entry.Id, successfulFileIds);
                                }
                                else
                                {
                                        NavigateToPath(targetFolder, successfulFileIds);
                                }
                        }
                }

                //將Wpf的cloud entry們轉換屬性參數搬移至wpfcloudfolder
                public Task CloudItemMoveToCloudTask(WpfCloudEntry[] cloudEntries, int index, WpfCloudFolder targetFolder)
                {
                        // Runs the moves through _executor with RetryStrategy.Create(false, 0,
                        // 500). CloudItemMoveToCloud completes the tcs.
                        return _executor.Invoke(() => Task.Factory.StartNewTCS(tcs => { CloudItemMoveToCloud(tcs, cloudEntries, index, targetFolder); }), RetryStrategy.Create(false, 0, 500));
                }

                private void CloudItemMoveToCloud(TaskCompletionSource<VoidTaskResult> tcs, WpfCloudEntry[] cloudEntries, int index, WpfCloudFolder targetFolder)
                {
                        // Moves run one at a time, and each Move's continuation recurses with the
                        // next index. For example, three entries move 0, 1 and 2, and index 3
                        // completes tcs. An empty array or an out-of-range index completes at
                        // once.
                        if (index < cloudEntries.Length)
                        {
                                cloudEntries[index].Move(targetFolder).ContinueWithTCS(tcs, () => { CloudItemMoveToCloud(tcs, cloudEntries, ++index, targetFolder); });
                                return;
                        }
                        tcs.TrySetResult();
                }

                public DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
                {
                        // Delegates to the overload with GoDropTargetFolder as the step that runs
                        // after the transfer.
                        return ExternalDropToTargetFolder(targetFolder, dataObject, dragArgs, (fCancel, successfulFileIDs) => GoDropTargetFolder(targetFolder, fCancel, successfulFileIDs));
                }
        private DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs, Action<bool, string[]> navigateToFolder)
        {
            // Only shell file-drop data, an array of paths, is accepted; anything else is refused.
            var strFiles = dataObject.GetData(DataFormats.FileDrop) as string[];
            if (strFiles == null)
            {
                return DragDropEffects.None;
            }
            // The temporary download folder named by the data object is deleted after the
            // transfer, whether or not it succeeds.
            var tempDownloadFolder = WpfDragDropHelper.GetDownloadFolder((System.Runtime.InteropServices.ComTypes.IDataObject)dataObject);
            // The drive or remote machine of the first path stands for every dropped path, both
            // for move detection and for picker choice.
            var strSourceTo = GetDiskOrRemoteMachineName(strFiles[0]);
            var isMove = false;
            var copyIsDown = (dragArgs.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
	        var bMoveIsDown = (dragArgs.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey && (dragArgs.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move;

            // Frequent targets never imply a move by location. Other targets move by default when
            // their drive or machine name is non-empty and equals the source's.
            if (targetFolder.Entry.Picker.Type != PickerType.Frequent)
            {
                var strTargetTemp = targetFolder.SystemPath;
                var strTargetFolder = GetDiskOrRemoteMachineName(strTargetTemp);
                isMove = strTargetFolder.Length > 0 && strTargetFolder == strSourceTo;
            }

	        // Shift (with Move allowed) turns a copy into a move, and Ctrl overrides both. For
	        // example, C:\a.txt dropped on a C: folder moves, dropped on D: copies, and with Ctrl
	        // held it always copies.
	        isMove = (isMove || bMoveIsDown) && !copyIsDown;

            var list = new List<DownloadItem>();
            var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.LocalDisk);
            var localComputer = PickerManager.Instance.GetLocalPicker(PickerType.Computer);
            foreach (var tempFile in strFiles)
            {
                // A UNC source (starting with \\) uses the Computer picker and anything else uses
                // the LocalDisk picker. Paths that are neither an existing file nor an existing
                // directory are skipped.
                var picker = strSourceTo.StartsWith(@"\\") ? localComputer : localPicker;
                ICloudEntry entry = null;
                if (File.Exists(tempFile))
                {
                    entry = picker.ServiceInternal.GetFileById(tempFile, null);
                }
                else if (Directory.Exists(tempFile))
                {
                    entry = picker.ServiceInternal.GetFolderById(tempFile, null);
                }
                if (entry != null)
                {
                    var item = new DownloadItem(picker, entry, String.Empty, false);
                    list.Add(item);
                }
            }
            var downloadList = new DownloadList(list.ToArray());
            // Runs the archive check on the rebuilt list. If every path was skipped the list is
            // empty and the check passes.
            if (!CanDropToTargetFolder(downloadList, targetFolder))
            {
                return DragDropEffects.None;
            }
            string[] successfulFileIDs = null;
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var fCancel = true;

                    try
                    {
                        // Unlike the internal drop, there is no Count check and no RootContext is
                        // passed.
                        fCancel = !PickerManager.Instance.MoveCopyFile(Owner, downloadList, targetFolder.Entry,
                                isMove, MoveCopyOptions.AutoRename, out successfulFileIDs);
                    }
                    catch (Exception ex)
                    {
                        // Unwraps AggregateExceptions that hold exactly one inner exception, level
                        // by level, to reach the real error. An aggregate with several inner
                        // exceptions is kept and displayed as it is.
                        var exception = ex as AggregateException;
                        while (exception != null && exception.InnerExceptions.Count == 1)
                        {
                            ex = exception.InnerExceptions[0];
                            exception = ex as AggregateException;
                        }
                        // Unauthorized access is also kept silent here, along with the no-network
                        // and connect-failure errors.
                        if (!(ex is CloudNoNetworkConnnectionException) && !(ex is CloudConnectFailureException) && !(ex is CloudUnauthorizedAccessException))
                        {
                            FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex);
                        }
                    }
                    finally
                    {
                        if (!String.IsNullOrEmpty(tempDownloadFolder) && Directory.Exists(tempDownloadFolder))
                        {
                            Directory.Delete(tempDownloadFolder, true);
                        }
                    }
                    // move 似乎要處理activewindow的問題
                    NativeMethods.SetForegroundWindow(NativeMethods.GetAncestor(Owner, NativeMethods.GA_ROOT));
                    // Navigation receives the cancel flag and the successful ids in the order
                    // GoDropTargetFolder expects.
                    navigateToFolder(fCancel, successfulFileIDs);
                }), null);
            }
            // As with the internal drop, the data object is marked Move or Copy, and the returned
            // effect is None for a move and Copy for a copy.
            WpfDragDropHelper.SetShellRelatedProtocolData((System.Runtime.InteropServices.ComTypes.IDataObject)dataObject, isMove ? DragDropEffects.Move : DragDropEffects.Copy);
            return isMove ? DragDropEffects.None : DragDropEffects.Copy;
        }

                private bool CanDropToTargetFolder(DownloadList downloadList, WpfCloudFolder targetFolder)
                {
                        // Only targets whose picker has the micrsoftzip creator id are restricted;
                        // every other target accepts any drop.
                        if (targetFolder.Picker.PickerCreatorId != (int)PickerId.micrsoftzip)
                        {
                                return true;
                        }

                        // Every item must end in .zip or .zipx, compared in lower case. For
                        // example, a.ZIP passes, while b.txt or a name with no extension shows one
                        // error and rejects the whole drop. An empty list passes.
                        for (var i = 0; i < downloadList.Count; i++)
                        {
                                var str = Path.GetExtension(downloadList[i].entry.Name);
                                if (string.IsNullOrEmpty(str) || (!str.ToLower().Equals(".zip") && !str.ToLower().Equals(".zipx")))
                                {
                                        FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, new CloudArchiveFileNotSupportedException(string.Empty, null));
                                        return false;
                                }
                        }
                        return true;
                }
        }
}
