/*
 * Keeps the file pane's list and tree in step with changes and checks that the folder being shown
 * can still be used. File system watcher events and undo, delete and rename notifications all come
 * in off the UI thread. Each one is marshalled through Dispatcher.Invoke and then either refreshes
 * CurrentFolder or patches CurrentFolder.Entries in place. The availability checks send the pane
 * back to its root page after a warning when a folder is gone or a frequent account is logged out.
 * Tree navigation and drag preparation are chained asynchronously through TaskCompletionSource
 * objects; each step continues only after the previous one completes.
 */
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.Properties;
using CloudStoragePicker.V225.WPFUI.Controls;
using CloudStoragePicker.V225.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStorageService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    public partial class FilePaneCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Writes a .lnk that starts the running executable again with one argument,
        /// "/navigatetopath" followed by a quoted string of five fields: creator id, auth id,
        /// nickname, folder id and selected entry id. The file name is shortcutName, then
        /// SHORTCUT_EXTENSION, then ".lnk"; for a name "Docs" the file is destFolder\Docs +
        /// extension + ".lnk". shortcutPath is assigned before any shell call, so it holds the
        /// intended path even when the method returns false. It returns true only when all three
        /// shell calls return 0.
        /// </summary>
        private bool CreateShortcut(string destFolder, WZSHORTCUTCUSTOMFORMAT shortcutData, out string shortcutPath)
        {
            // Separates the five fields inside the single quoted argument; a field whose text
            // contained this delimiter could not be split back apart unambiguously.
            const string delimiter = "{35ec3dcb-22e0-4fad-b941-06e0f37873fe}";
            // The shortcut target is this process's own main module, so opening the shortcut
            // launches the same program with the navigation argument.
            string shareECIPath = Process.GetCurrentProcess().MainModule.FileName;
            shortcutPath = System.IO.Path.Combine(destFolder, shortcutData.shortcutName + Resources.SHORTCUT_EXTENSION + ".lnk");
            StringBuilder path = new StringBuilder("/navigatetopath \"");
            path.Append(shortcutData.pickerCreatorId);
            path.Append(delimiter);
            path.Append(shortcutData.pickerAuthId);
            path.Append(delimiter);
            path.Append(shortcutData.authNickName);
            path.Append(delimiter);
            path.Append(shortcutData.navigateFolderId);
            path.Append(delimiter);
            path.Append(shortcutData.selectedEntryId);
            path.Append("\"");
            // Creates the shell link COM object; each call below returns an HRESULT, and any
            // nonzero value ends the method with false before the file is saved.
            ShellAPI.IShellLinkW shortcut = (ShellAPI.IShellLinkW)new ShellAPI.ShellLink();
            if (shortcut.SetPath(shareECIPath) != 0)
                return false;
            if (shortcut.SetArguments(path.ToString()) != 0)
                return false;
            // Saving through IPersistFile writes the link to shortcutPath; true as the second
            // argument makes that path the object's current file.
            return ((ShellAPI.IPersistFile)shortcut).Save(shortcutPath, true) == 0;
        }

        public void EnableSystemWatcher(bool enable)
        {
            // Uses CurrentFolder.SystemPath, so CurrentFolder must be set before this is called.
            _fileSystemWatcher.Enable(enable, this.CurrentFolder.SystemPath);
        }

        private void FileSystemWatcher_EventHandle(object sender, FileSystemEventArgs e)
        {
            // Passes the watcher and its event arguments on, so the rename filter and the delete
            // delay in DoFileSystemEventHandle apply.
            DoFileSystemEventHandle(sender, e);
        }

        public void UpdateHiddenItems()
        {
            // Called with no sender or arguments, so the rename filter is skipped and the refresh
            // runs with no delay.
            DoFileSystemEventHandle();
        }

        /// <summary>
        /// Refreshes the current folder after a file system change while keeping the user's
        /// selection. When both arguments are null (UpdateHiddenItems) the refresh always runs at
        /// once. Deleted events wait 300 ms first.
        /// </summary>
        private void DoFileSystemEventHandle(object sender = null, FileSystemEventArgs e = null)
        {
            // Only rename events from a FileSystemWatcher are filtered; every other change goes
            // straight to the refresh.
            if (sender is FileSystemWatcher && e is RenamedEventArgs)
            {
                // A rename whose old full path is not the watched path itself is not refreshed.
                // Only a rename of the watched folder's own path falls through to the refresh
                // below.
                if (e.ChangeType == WatcherChangeTypes.Renamed && ((sender as FileSystemWatcher).Path != (e as RenamedEventArgs).OldFullPath))
                {
                    // Calls Continue on the watcher and leaves without listing the folder again.
                    _fileSystemWatcher.Continue();
                    return;
                }
            }

            // Delay is 300 ms for Deleted events and 0 for everything else. CancellationToken.None
            // means a scheduled refresh cannot be called off.
            Utils.DelayExecute(e != null && e.ChangeType == WatcherChangeTypes.Deleted ? 300 : 0, CancellationToken.None,
                                                            () =>
                                                             {
                                                                 // With no Dispatcher the refresh is dropped
                                                                 // silently.
                                                                 if (this.Dispatcher != null)
                                                                 {
                                                                     // Invoke blocks until the UI thread has run the
                                                                     // refresh, because the list box selection and
                                                                     // CurrentFolder are read and changed there.
                                                                     this.Dispatcher.Invoke(
                                                                     new Action(
                                                                         () =>
                                                                         {
                                                                             // Records the Ids of the selected entries before the
                                                                             // listing replaces them, so FolderListAndFocus can
                                                                             // select them again. The array stays null when
                                                                             // nothing is selected. Every selected item is
                                                                             // expected to be a WpfCloudEntry.
                                                                             string[] selectedItems = null;
                                                                             if (FilesSortListBox.SelectedItems != null && FilesSortListBox.SelectedItems.Count > 0)
                                                                             {
                                                                                 int count = FilesSortListBox.SelectedItems.Count;
                                                                                 selectedItems = new string[count];
                                                                                 for (int i = 0; i < count; i++)
                                                                                 {
                                                                                     selectedItems[i] = (FilesSortListBox.SelectedItems[i] as WpfCloudEntry).Entry.Id;
                                                                                 }
                                                                             }
                                                                             // Lists CurrentFolder again with the Refresh action
                                                                             // and passes the saved Ids along.
                                                                             this.FolderListAndFocus(this.CurrentFolder, selectedItems, false, false, null, null, FolderListActionEnum.Refresh);
                                                                         }));
                                                                 }
                                                             });
        }

        /// <summary>
        /// Applies an undo or redo to the visible folder on the UI thread. An old entry whose
        /// parent is the current folder under the same auth id is removed from the view. A new
        /// entry whose parent is the current folder under the same auth id is added as a fresh
        /// wrapper. The deletion schedule is then updated: the old entry is moved to the new one,
        /// or, if the new entry does not land here, the old entry's schedule is removed. Example:
        /// renaming a file inside the shown folder removes the old item, adds the new one and calls
        /// UpdateDeletionSchedule(old, new).
        /// </summary>
        private void UndoOnChange(ICloudEntry oldEntry, ICloudEntry newEntry, string oldPickerAuthId, string newPickerAuthId)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(
                new Action(
                    () =>
                    {
                        WpfCloudEntry originalSkyDriveEntry = null;
                        // Both the parent id and the picker auth id must match, so an entry with
                        // the same folder id under another account is not touched.
                        if (oldEntry != null && oldEntry.Parent != null && this.CurrentFolder.Entry != null && this.CurrentFolder.Entry.Entry != null &&
                            oldEntry.Parent.Id == this.CurrentFolder.Entry.Entry.Id && this.CurrentFolder.Entry.Picker.PickerAuthId == oldPickerAuthId)
                        {
                            foreach (var entry in this.CurrentFolder.Entries)
                            {
                                var skyDriveEntry = entry as WpfCloudEntry;
                                // Ids are compared on the inner cloud entry (Entry.Entry), not on
                                // the WPF wrapper.
                                if (skyDriveEntry.Entry != null && skyDriveEntry.Entry.Entry != null &&
                                    skyDriveEntry.Entry.Entry.Id == oldEntry.Id)
                                {
                                    // The loop breaks right after Remove, so the enumeration never
                                    // resumes on the changed collection.
                                    this.CurrentFolder.Entries.Remove(skyDriveEntry);

                                    // Kept so the deletion schedule below can be moved or dropped
                                    // for this entry.
                                    originalSkyDriveEntry = skyDriveEntry;
                                    break;
                                }
                            }
                        }

                        //if the removed entry is contained in inheirited node(folder) that need to be inserted back then insert the removed entry back into it
                        if (newEntry != null && newEntry.Parent != null && this.CurrentFolder.Entry != null && this.CurrentFolder.Entry.Entry != null &&
                            newEntry.Parent.Id == this.CurrentFolder.Entry.Entry.Id && this.CurrentFolder.Entry.Picker.PickerAuthId == newPickerAuthId)
                        {
                            foreach (var entry in this.CurrentFolder.Entries)
                            {
                                var skyDriveEntry = entry as WpfCloudEntry;
                                if (skyDriveEntry.Entry != null && skyDriveEntry.Entry.Entry != null &&
                                    skyDriveEntry.Entry.Entry.Id == newEntry.Id)
                                {
                                    // Removes any item already showing the new id before adding
                                    // it, so the view never holds two items for the same entry.
                                    this.CurrentFolder.Entries.Remove(skyDriveEntry);
                                    break;
                                }
                            }

                            // Anything that is not an ICloudFile is treated as a folder in the
                            // else branch.
                            if (newEntry is CloudStorageService.ICloudFile)
                            {
                                // The picker builds the file under the current folder as parent,
                                // using that folder's icon images.
                                var file = this.CurrentFolder.Entry.Picker.CreatePickerFile(
                                    newEntry as ICloudFile,
                                    this.CurrentFolder.Entry as IPickerFolder,
                                    this.CurrentFolder.Entry.IconImages);

                                this.CurrentFolder.Entries.Add(new WpfCloudFile(file));

                                // Tells the shared data manager that the current folder's contents
                                // changed after the add.
                                WpfDataManager.Instance.UpdateEntry(this.CurrentFolder);

                                if (originalSkyDriveEntry != null)
                                {
                                    // file change pointed to something new.
                                    this.UpdateDeletionSchedule(originalSkyDriveEntry.Entry, file);
                                }
                            }
                            else
                            {
                                var folder = this.CurrentFolder.Entry.Picker.CreatePickerFolder(
                                    newEntry as ICloudFolder,
                                    this.CurrentFolder.Entry as IPickerFolder,
                                    this.CurrentFolder.Entry.IconImages);

                                this.CurrentFolder.Entries.Add(new WpfCloudFolder(folder));

                                WpfDataManager.Instance.UpdateEntry(this.CurrentFolder);

                                if (originalSkyDriveEntry != null)
                                {
                                    // folder changed and pointed to something new.
                                    this.UpdateDeletionSchedule(originalSkyDriveEntry.Entry, folder);
                                }
                            }
                        }
                        else
                        {
                            // Reached when newEntry is null or belongs elsewhere; an old entry
                            // removed above then has its schedule entry dropped.
                            if (originalSkyDriveEntry != null)
                            {
                                // a file/folder has been lost, so schedule to delete it.
                                this.RemoveDeletionScheduleEntry(originalSkyDriveEntry.Entry);
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// Moves a single selection one item forward or back, wrapping at both ends. With 5 items,
        /// next from index 4 gives 5, which wraps to 0; previous from index 0 gives -1, which wraps
        /// to 4. Nothing happens when no item is selected or the list is empty.
        /// </summary>
        public void SelectNextItemExecuteAction(bool next)
        {
            if (this.FilesSortListBox.SelectedIndex == -1 || this.FilesSortListBox.Items.Count == 0)
            {
                return;
            }

            int index = this.FilesSortListBox.SelectedIndex + (next ? 1 : -1);
            if (index < 0)
                index = this.FilesSortListBox.Items.Count - 1;
            else if (index >= this.FilesSortListBox.Items.Count)
                index = 0;

            if (index >= 0 && index < this.FilesSortListBox.Items.Count)
            {
                // Clearing first leaves exactly one selected item, even if several were selected
                // before.
                this.FilesSortListBox.SelectedItems.Clear();
                this.FilesSortListBox.SelectedItems.Add(this.FilesSortListBox.Items[index]);
                // ScrollIntoView followed by UpdateLayout brings the new selection on screen and
                // lays it out before the method returns.
                this.FilesSortListBox.ScrollIntoView(this.FilesSortListBox.SelectedItem);
                this.FilesSortListBox.UpdateLayout();
            }
        }

        /// <summary>
        /// Returns true when the current folder can still be shown; otherwise it usually warns and
        /// goes back to the root page. A virtual shared folder is checked on its own and skips the
        /// other checks. When there is no related tab item, the result is true without any
        /// existence check. An empty SystemPath on a non-frequent picker also counts as existing.
        /// </summary>
        public bool CheckCurrentFolderAvailable()
        {
            if (this.CurrentFolder == null)
                return false;

            if (this.CurrentFolder.Entry is VirtualSharedFilesFolder)
            {
                // Short-circuit: the shared files dialog is shown only when no AfbSharedFolder
                // picker exists, and the pane goes back to root only if that dialog also returns
                // false.
                if (PickerManager.Instance.GetPickers(PickerType.AfbSharedFolder).Length == 0 && !(this.CurrentFolder.Entry as VirtualSharedFilesFolder).ShowSharedFilesDlg())
                {
                    this.BackToFilePaneRootPage(false);
                    return false;
                }

                return true;
            }

            // Only frequent pickers can fail here; the call shows its own warning and navigates
            // back.
            if (false == CheckIsAuthorized())
                return false;

            WpfTabItem tabItem = this._filePaneViewModel.GetRelatedTabItem(this);
            if (tabItem != null)
            {
                // The tab's own folder is checked when it has one; otherwise CurrentFolder is
                // checked.
                var folder = tabItem.TabItemFolder != null ? tabItem.TabItemFolder : this.CurrentFolder;

                bool directoryNonExists = false;
                // Frequent pickers are not checked on disk; they are checked against the tree data
                // below.
                if (_picker.Type != PickerType.Frequents)
                {
                    if (!string.IsNullOrEmpty(folder.SystemPath))
                    {
                        if (_picker.Type == PickerType.Local)
                        {
                            // BUG: 166944 - If current folder doesn't exist, hitting the ENTER key caused a crash while expanding node.
                            ICloudFolder localFolder = null;
                            // Any exception from getting the local picker or reading the folder
                            // marks it missing. A lookup that returns without throwing leaves
                            // directoryNonExists false.
                            try
                            {
                                var pickerLocal = PickerManager.Instance.GetLocalPicker(PickerType.Local);
                                localFolder = pickerLocal.ServiceInternal.GetFolderById(folder.SystemPath);
                            }
                            catch
                            {
                                if (localFolder == null)
                                {
                                    directoryNonExists = true;
                                }
                            }
                        }
                        else
                        {
                            // Other pickers with a SystemPath are checked with the shell's
                            // PathFileExists.
                            directoryNonExists = !ShellAPI.NativeMethods.PathFileExists(folder.SystemPath);
                        }
                    }
                }
                if ((_picker.Type == PickerType.Frequents && !WpfDataManager.Instance.CheckIfInTreeData(folder)) ||
                    (_picker.Type != PickerType.Frequents && directoryNonExists))
                {
                    // A missing folder in a tab that is not current returns false without showing
                    // a dialog.
                    if (RootViewModel.GetCurrentTabItem() != tabItem)
                        return false;

                    var icon = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    string folderPath = folder.Entry.FullPath;
                    // For frequent pickers the shown path is prefixed with the picker display info
                    // and a separator, giving text like "<display info>\Folder\Sub".
                    if (_picker.Type == PickerType.Frequents)
                    {
                        string pickerDisplayInfo = PickerManager.Instance.GetPickerDisplayInfo(_picker.PickerCreatorId, _picker.PickerAuthId, _picker.AuthNickName);
                        folderPath = pickerDisplayInfo + System.IO.Path.DirectorySeparatorChar + folderPath;
                    }
                    FlatMessageBox.ShowDialog(this.Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_FOLDER_NOT_EXIST, folderPath), icon, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK);
                    // The pane goes back to the root page after the user dismisses the warning.
                    this.BackToFilePaneRootPage(false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only frequent pickers are checked; every other picker type returns true. When the
        /// frequent picker's auth id is no longer authorized, it shows the logged-out warning with
        /// the account nickname, returns to the root page and returns false.
        /// </summary>
        public bool CheckIsAuthorized()
        {
            if (this._picker.Type == PickerType.Frequents && !PickerManager.Instance.IsAuthorized(_picker.PickerAuthId))
            {
                var icon = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(this.Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_CLOUD_LOGED_OUT, this._picker.AuthNickName),
                    icon, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK);
                this.BackToFilePaneRootPage(false);
                return false;
            }
            return true;
        }

        private void SelectItemInTreeView(bool includeUnExpaded)
        {
            // The flag is passed through to decide whether unexpanded nodes are included when the
            // current folder is selected in the tree.
            this.FilesTreeView.SelectCurrentFolderInTreeView(includeUnExpaded);
        }

        /// <summary>
        /// Lists each folder in path one after another; the next ListAsync starts only when the
        /// previous one has finished. A token that is already cancelled cancels the task before any
        /// listing starts.
        /// </summary>
        private Task ListAllFolders(IList<WpfCloudFolder> path, CancellationToken cancellationToken)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, (tcs) =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                }
                else
                {
                    this.ListAllFoldersRecursion(tcs, path, 0, cancellationToken);
                }
            });
        }

        /// <summary>
        /// Handles one index per call, and the ContinueWithTCS continuation calls back with index +
        /// 1. For a path of 3 folders, indices 0, 1 and 2 are listed and index 3 completes the
        /// task. An empty path completes at once. Cancellation is checked before each folder.
        /// </summary>
        private void ListAllFoldersRecursion(TaskCompletionSource<VoidTaskResult> tcs, IList<WpfCloudFolder> path, int index, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                tcs.SetCanceled();
            }
            else if (index >= path.Count)
            {
                tcs.SetResult();
            }
            else
            {
                path[index].ListAsync(this.Owner, cancellationToken).ContinueWithTCS(tcs, () =>
                {
                    this.ListAllFoldersRecursion(tcs, path, index + 1, cancellationToken);
                });
            }
        }

        /// <summary>
        /// Walks down the tree one path level at a time: it finds the tree entry for path[index],
        /// finds its container beneath treeViewItem, then repeats with that container as the new
        /// parent. It completes normally when the path ends, when an entry has no tree data or when
        /// no container is found. A missing level therefore leaves the deepest match found so far
        /// selected, rather than failing the task.
        /// </summary>
        private void SelectTreeItemRecursion(TaskCompletionSource<VoidTaskResult> tcs, IList<WpfCloudFolder> path, int index, System.Windows.Controls.ItemsControl treeViewItem)
        {
            if (index >= path.Count)
            {
                tcs.SetResult();
                return;
            }

            // A path folder with no tree entry in the data manager ends the walk.
            var target = WpfDataManager.Instance.FindEntry(path[index]);
            if (target == null)
            {
                tcs.SetResult();
                return;
            }

            GetItemAfterLayOut(treeViewItem, target).ContinueWithTCS(tcs, (findItem) =>
            {
                if (findItem == null)
                {
                    tcs.SetResult();
                }
                else
                {
                    // Each matched level is expanded, selected and scrolled into view before the
                    // search continues beneath it.
                    findItem.IsExpanded = true;
                    findItem.IsSelected = true;
                    findItem.BringIntoView();
                    this.SelectTreeItemRecursion(tcs, path, index + 1, findItem);
                }
            });
        }

        /// <summary>
        /// Searches the tree containers under parent for the one whose Tag is target. The search
        /// branches on the parent's DataContext text and on process bitness. Any exception is
        /// logged and the task completes with null.
        /// </summary>
        private Task<System.Windows.Controls.TreeViewItem> GetItemAfterLayOut(System.Windows.Controls.ItemsControl parent, WpfTreeEntry target)
        {
            return TaskFactoryExtension.StartNewTCS<System.Windows.Controls.TreeViewItem>(Task<System.Windows.Controls.TreeViewItem>.Factory, (tcs) =>
                {
                    // Written by the nested search lambdas, which capture it; it becomes the task
                    // result.
                    System.Windows.Controls.TreeViewItem find = null;
                    // Lets the backup-entry match against the top-level items happen only once per
                    // call. Otherwise the recursive search started from that match would keep
                    // matching the same top-level item.
                    bool backUpEntrySearched = false;
                    try
                    {
                        // The parent's DataContext text picks between two search variants. A null
                        // DataContext throws here and ends in the catch with a null result.
                        switch (parent.DataContext.ToString())
                        {
                            case "0x80020005":
                            case "0x80008001":
                            case "0x800707E9":
                            case "0x80070780":
                                Predicate<System.Windows.Controls.TreeViewItem> pre = null;
                                // Declared as null and assigned afterwards so the lambda can call
                                // itself; by the time it runs, pre is always set.
                                pre = (item) =>
                                 {
                                     // A null item returns true, which also stops the caller's
                                     // loop over its siblings.
                                     if (item == null)
                                         return true;

                                     if (item.Tag == target)
                                     {
                                         find = item;
                                         return true;
                                     }

                                     if (pre != null)
                                     {
                                         if (item.Items.Count > 0)
                                         {
                                             // Depth-first over the child items. Each item is cast
                                             // to TreeViewItem, and an item of another type throws
                                             // into the catch below.
                                             foreach (System.Windows.Controls.TreeViewItem child in item.Items)
                                             {
                                                 if (pre(child))
                                                     break;
                                             }
                                         }

                                         //Win7 use IIDX, which becomes invalid after Ammount
                                         if (IntPtr.Size == 4)           //win7(x86)
                                         {
                                             // With 4-byte pointers the container that parent's
                                             // generator holds for target.DataContext becomes the
                                             // result, and it is searched in turn.
                                             find = parent.ItemContainerGenerator.ContainerFromItem(target.DataContext) as System.Windows.Controls.TreeViewItem;
                                             pre(find);
                                         }
                                         else                           //win10(x64)
                                         {
                                             // With 8-byte pointers the top-level items are
                                             // compared with the target's backup entry from the
                                             // data manager. The first match becomes the result
                                             // and is searched in turn.
                                             for (int i = 0; i < FilesTreeView.Items.Count; i++)
                                             {
                                                 System.Windows.Controls.TreeViewItem item1 = FilesTreeView.Items.GetItemAt(i) as System.Windows.Controls.TreeViewItem;
                                                 if (!backUpEntrySearched && WpfDataManager.Instance.GetBackUpEntry(target) == (WpfTreeEntry)item1.Tag)
                                                 {
                                                     backUpEntrySearched = true;
                                                     find = item1;
                                                     pre(find);
                                                 }
                                             }
                                         }
                                     }

                                     // True when something has been found, so callers stop
                                     // iterating their children.
                                     return find != null;
                                 };
                                // When parent is not a TreeViewItem, the cast gives null, the
                                // predicate returns at once and the result is null.
                                pre(parent as System.Windows.Controls.TreeViewItem);
                                tcs.SetResult(find);
                                break;
                            default:
                                {

                                    Predicate<System.Windows.Controls.TreeViewItem> preRecursion = null;

                                    //Win7 use IIDX, which becomes invalid after Amount
                                    if (IntPtr.Size == 8)          
                                    {
                                        preRecursion = (item) =>
                                        {
                                            if (item == null) return true;

                                            if (item.Tag == target)
                                            {
                                                find = item;
                                                return true;
                                            }

                                            if (preRecursion != null)
                                            { 
                                                if (item.Items.Count > 0)
                                                {
                                                    foreach (System.Windows.Controls.TreeViewItem child in item.Items)
                                                    {
                                                        if (preRecursion(child)) break;
                                                    }
                                                }

                                                for (int i = 0; i < FilesTreeView.Items.Count; i++)
                                                {
                                                    System.Windows.Controls.TreeViewItem item1 = FilesTreeView.Items.GetItemAt(i) as System.Windows.Controls.TreeViewItem;
                                                    if (!backUpEntrySearched && WpfDataManager.Instance.GetBackUpEntry(target) == (WpfTreeEntry)item1.Tag)
                                                    {
                                                        backUpEntrySearched = true;
                                                        find = item1;
                                                        preRecursion(find);
                                                    }
                                                }
                                            }

                                            return find != null;
                                        };

                                        preRecursion(parent as System.Windows.Controls.TreeViewItem);
                                        tcs.SetResult(find);
                                    }
                                    else
                                    {
                                        // Depth-first over children. Afterwards the result is
                                        // taken from parent's container generator for
                                        // target.DataContext.
                                        preRecursion = (item) =>
                                        {
                                            if (item == null) return true;

                                            if (item.Tag == target)
                                            {
                                                find = item;
                                                return true;
                                            }

                                            if (preRecursion != null)
                                            { 
                                                if (item.Items.Count > 0)
                                                {
                                                    foreach (System.Windows.Controls.TreeViewItem child in item.Items)
                                                    {
                                                        if (preRecursion(child)) break;
                                                    }
                                                }

                                                find = parent.ItemContainerGenerator.ContainerFromItem(target.DataContext) as System.Windows.Controls.TreeViewItem;
                                            }

                                            return find != null;
                                        };
                                        preRecursion(parent as System.Windows.Controls.TreeViewItem);

                                        tcs.SetResult(find);
                                    }
                                }
                                break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Logs the exception and completes the task with null instead of faulting
                        // it; TrySetResult does not throw if the task was already completed.
                        LogHelper.LogException("FileEntrt", ex);
                        tcs.TrySetResult(null);
                    }
                });
        }

        /// <summary>
        /// Removes deleted items from the view when the deletion happened in the folder being
        /// shown; deletions under any other parent are ignored. Items match when their ID equals
        /// the ID of any deleted entry.
        /// </summary>
        private void FilePane_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            var parentEntry = wpfDeletedEventArgs.ParentEntry;
                            var deletedEntries = wpfDeletedEventArgs.DeletedEntries;
                            if (this.CurrentFolder.ID == parentEntry.ID)
                            {
                                // ToList collects the matches first, so Remove below does not
                                // change the collection while Where is still enumerating it.
                                var entriesToDelete = this.CurrentFolder.Entries.Where(entry => deletedEntries.Any(entry1 => entry1.ID == entry.ID)).ToList();

                                if (entriesToDelete != null && entriesToDelete.Count > 0)
                                {
                                    foreach (var entry in entriesToDelete)
                                    {
                                        this.CurrentFolder.Entries.Remove(entry);
                                    }
                                }
                            }
                        }));
            }
        }

        /// <summary>
        /// Replaces a renamed item in the current folder: every item with the old ID is removed and
        /// the new entry is added once, at the end of the collection. When no item has the old ID,
        /// nothing is added.
        /// </summary>
        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            var parentEntry = wpfRenamedEventArgs.ParentEntry;
                            var oldEntryId = wpfRenamedEventArgs.OldEntryId;
                            var newEntry = wpfRenamedEventArgs.NewEntry;
                            if (this.CurrentFolder.ID == parentEntry.ID)
                            {
                                // Collected into a list first so the removals below do not run
                                // during the Where enumeration.
                                var entriesToRename = this.CurrentFolder.Entries.Where(entry => entry.ID == oldEntryId).ToList();

                                if (entriesToRename != null && entriesToRename.Count > 0)
                                {
                                    foreach (var entry in entriesToRename)
                                    {
                                        this.CurrentFolder.Entries.Remove(entry);
                                    }

                                    this.CurrentFolder.Entries.Add(newEntry);
                                }
                            }
                        }));
            }
        }

        public Task CheckFolderExistWithinFrequentFolder()
        {
            // Runs the check through the shared executor with the retry strategy built here.
            return this._executor.Invoke(()=> CheckFolderExistWithinFrequentFolderTask(), RetryStrategy.Create(false, 0, 500));
        }

        /// <summary>
        /// Wraps ExecuteCheckFolderExistWithinFrequentFolderTask. Success completes the task; a
        /// fault (a missing frequent folder raises CloudFolderNotFoundException) or a cancellation
        /// both surface as cancellation. Callers therefore see a cancelled task, never a faulted
        /// one.
        /// </summary>
        public Task CheckFolderExistWithinFrequentFolderTask()
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                this.ExecuteCheckFolderExistWithinFrequentFolderTask().ContinueWithTCSTaskInContext(tcs, task =>
                {
                    switch (task.Status)
                    {
                        case System.Threading.Tasks.TaskStatus.RanToCompletion:
                            tcs.TrySetResult();
                            break;
                        case System.Threading.Tasks.TaskStatus.Faulted:
                            var exp = task.Exception.InnerException;
                            tcs.TrySetCanceled();
                            break;
                        case System.Threading.Tasks.TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                    }
                });
            });
        }

        public Task PrepareDragDrop()
        {
            // Drag preparation runs through the same executor and retry strategy as the
            // frequent-folder check.
            return this._executor.Invoke(() => PrepareDragDropTask(), RetryStrategy.Create(false, 0, 500));
        }

        /// <summary>
        /// Checks the selected frequent folders first, then builds the download list for the
        /// selection. When a single zip is selected, its entry is loaded before the task completes.
        /// Load failures and cancellations both end as cancellation; other selections complete at
        /// once.
        /// </summary>
        public Task PrepareDragDropTask()
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                this.CheckFolderExistWithinFrequentFolderTask().ContinueWithTCSInContext(tcs, () =>
               {
                   var downloadList = this.FilesSortListBox.CreateDownloadListForSelectedEntries();
                   if (this.IsSingleZipSelected)
                   {
                       // Reached only when IsSingleZipSelected is true, so the download list is
                       // expected to hold at least one item.
                       downloadList[0].entry.Load().ContinueWithTCSTaskInContext(tcs, task =>
                       {
                           switch (task.Status)
                           {
                               case System.Threading.Tasks.TaskStatus.RanToCompletion:
                                   tcs.TrySetResult();
                                   break;

                               case System.Threading.Tasks.TaskStatus.Canceled:
                                   tcs.TrySetCanceled();
                                   break;

                               case System.Threading.Tasks.TaskStatus.Faulted:
                                   var exp = task.Exception.InnerException;
                                   tcs.TrySetCanceled();
                                   break;
                           }
                       });
                   }
                   else
                   {
                       tcs.TrySetResult();
                   }
               });
            });
        }

        /// <summary>
        /// Turns the synchronous check into a task. A true result from
        /// CheckFolderExistWithinFrequentFolder means a selected frequent folder is missing, so the
        /// task faults with CloudFolderNotFoundException. Both flags are true, so the listing is
        /// cancelled and the missing-folder prompt can be shown.
        /// </summary>
        public Task ExecuteCheckFolderExistWithinFrequentFolderTask()
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                if (this.CheckFolderExistWithinFrequentFolder(true, true))
                {
                    tcs.TrySetException(new CloudStorageService.CloudFolderNotFoundException());
                }
                else
                {
                    tcs.TrySetResult();
                }
            });
        }

        /// <summary>
        /// Returns true when a selected frequent folder is missing, and false otherwise. The first
        /// selected item that is not a FrequentPickerFolder returns false at once, and the items
        /// after it are not examined. An empty selection returns false. Example: selection
        /// [frequent A, frequent B], where A loads and B throws CloudFolderNotFoundException,
        /// returns true.
        /// </summary>
        public bool CheckFolderExistWithinFrequentFolder(bool isNeedCancel, bool isShowPromptDialog)
        {
            var selectedItems = this.FilesSortListBox.GetSelectedEntries();
            foreach (var selectedItem in selectedItems)
            {
                var entry = selectedItem as WpfCloudEntry;
                if (entry.Entry is FrequentPickerFolder)
                {
                    // With both flags false, a frequent folder whose entry is not loaded yet
                    // counts as missing without trying to load it.
                    if (!isNeedCancel && !isShowPromptDialog && entry.Entry.Entry == null)
                    {
                        return true;
                    }

                    // Cancels the running listing only once per call; the flag is cleared before
                    // the first load.
                    if (isNeedCancel)
                    {
                        isNeedCancel = false;
                        CancelListExecuteAction();
                    }

                    // Loading the entry is the existence test. Only CloudFolderNotFoundException
                    // reports the folder missing; any other exception is ignored and the loop goes
                    // on to the next item.
                    try
                    {
                        (entry.Entry as FrequentPickerFolder).LoadEntry();
                    }
                    catch (Exception ex)
                    {
                        if (ex is CloudFolderNotFoundException)
                        {
                            if (isShowPromptDialog)
                            {
                                // The missing frequent folder is handed to the parent view model
                                // only when the prompt is requested.
                                _filePaneViewModel.MissingFrequentFolders(entry as WpfCloudFolder);
                            }
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return false;
        }
    }
}
