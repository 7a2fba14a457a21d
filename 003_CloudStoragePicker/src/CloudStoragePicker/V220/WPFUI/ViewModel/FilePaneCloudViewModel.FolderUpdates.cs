/*
 * Keeps the cloud file pane's list, selection and tree view in step with user commands and outside
 * changes. Shell-link shortcuts that reopen a picker location are built from a struct read off the
 * clipboard. Each shortcut targets the running executable with a /navigatetopath argument whose
 * fields are joined by a fixed separator. Watcher, delete, rename and undo notifications are sent
 * to the dispatcher, where they either call FolderListAndFocus with the selected ids or edit
 * CurrentFolder.Entries in place. Availability checks test authorization and folder existence and
 * fall back to the root page. Tree navigation lists each folder on a path in order, then expands
 * and selects the matching tree items one level at a time.
 */
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows;
    using System.IO;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Win32;
    using CloudStoragePicker;
    using CloudStoragePicker.V220;
    using CloudStoragePicker.V220.WPFUI;
    using CloudStoragePicker.Properties;
    using CloudStoragePicker.V220.WPFUI.Model;
    using CloudStoragePicker.V220.WPFUI.Controls;
    using CloudStoragePicker.V220.WPFUI.Controls.FilePaneCloudControls;
    using PickerEntry;
    using ShellAPI;
    using CloudStorageService;

    public partial class FilePaneCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Collection of archive file types.
        /// </summary>
        private static readonly string[] ZipFileTypes = {
             ".zip", ".zipx", ".z", ".xz", ".xxe", ".wzcloud", ".uue", ".uu",
             ".tz", ".txz", ".tgz", ".taz", ".tbz", ".tbz2", ".tar",
             ".rar", ".mim", ".lzh", ".lha", ".hqx", ".gz", ".cab",
             ".bz2", ".bz", ".7z", ".bhx", ".b64",
         };

        /// <summary>
        /// Collection of file types stored in an archive format.
        /// </summary>
        private static readonly string[] ZipFormatTypes = {
            ".docx", ".xlsx", ".pptx", ".xps", ".odt", ".ods", ".odp", ".odg",
            ".jar", ".war", ".ear", ".wmz", ".wsz", ".yfs", ".xpi", ".xap",
            ".crx", ".epub", ".iso", ".exe", ".msu", ".bin", ".apk", ".vhd", ".vmdk",
        };

        /// <summary>
        /// Goes between the five fields inside the single quoted /navigatetopath argument, so
        /// whatever reads that argument must split on this exact string.
        /// </summary>
        private const string ShortcutArgumentSeparator = "{35ec3dcb-22e0-4fad-b941-06e0f37873fe}";

        #region Public Methods

        /// <summary>
        /// Paste Shortcut
        /// </summary>
        public bool PasteShortcutFromClipboard()
        {
            // A null result means the clipboard held no stream in the custom shortcut format, so
            // nothing can be pasted.
            WZSHORTCUTCUSTOMFORMAT shortcutData = GetShortcutDataFromClipboard();
            if (shortcutData == null)
            {
                // The system warning icon is turned into a WPF ImageSource so the flat message box
                // can show it; the same conversion is repeated before each warning dialog in this
                // document.
                ImageSource imageSourceIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                System.Drawing.SystemIcons.Warning.Handle,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(Owner, Resources.WARNING_FILE_PANE_SHORTCUT_INVALID_PATH, imageSourceIcon, Resources.IDENTIFYKEY_OK, null, false);
                return false;
            }
            string shortcutPath;

            // An empty SystemPath means the current folder has no local file system location, so
            // the shortcut cannot be placed there.
            var folderPath = CurrentFolder.PickerFolder.SystemPath;
            // Short-circuiting means CreateShortcut is not called when the path is empty; either
            // failure leads to the same prompt.
            if (string.IsNullOrEmpty(folderPath) || !CreateShortcut(folderPath, shortcutData, out shortcutPath))
            {
                ImageSource imageSourceIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                System.Drawing.SystemIcons.Warning.Handle,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                if (FlatMessageBox.ShowDialog(Owner, Resources.WARNING_FILE_PANE_SHORTCUT_CREATE_FAIL, imageSourceIcon, Resources.IDENTIFYKEY_OK, Resources.DUPLICATE_FILE_CANCEL, true))
                {
                    // Accepting the prompt redirects the shortcut to the user's Desktop; declining
                    // ends the paste with false.
                    folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }
                else
                {
                    return false;
                }
            }
            // Creates the shortcut in whatever folder folderPath now holds, which is the current
            // folder or, after the fallback, the Desktop.
            if (!CreateShortcut(folderPath, shortcutData, out shortcutPath))
            {
                return false;
            }
            // The list is refreshed only when the current folder has a system path; the Desktop
            // fallback after an empty path leaves the pane as it is. The new shortcut path is
            // passed so it gets focus after the refresh.
            if (!string.IsNullOrEmpty(CurrentFolder.PickerFolder.SystemPath))
            {
                FolderListAndFocus(CurrentFolder, new[] { shortcutPath }, alwaysRefresh: true, fileOperation: true);
            }
            return true;
        }

        /// <summary>
        /// Removes and re-adds every selected item so that selection-dependent views are updated
        /// again.
        /// </summary>
        public void RefreshFilePaneCloudViewSelectedStatus()
        {
            // The selection is copied first because UnselectAll empties the live SelectedItems
            // collection.
            List<object> selectedItems = new List<object>();
            foreach (var item in FilesSortListBox.SelectedItems)
            {
                selectedItems.Add(item);
            }

            FilesSortListBox.UnselectAll();

            foreach (var item in selectedItems)
            {
                FilesSortListBox.SelectedItems.Add(item);
            }

            // update miniwindow and right pane preview after change the select status
            if (selectedItems.Count == 0)
            {
                // With no selected items, the unselect and re-add steps change nothing, so the
                // selection handler and preview reset are called directly to refresh the mini
                // window and preview.
                this.FilesSortListBoxSelectionChanged(FilesSortListBox);
                this.RootViewModel.ResetPreviewItem();
            }
        }

        /// <summary>
        /// Get shortcut data from the clipboard
        /// </summary>
        private WZSHORTCUTCUSTOMFORMAT GetShortcutDataFromClipboard()
        {
            // The clipboard data is expected to be a MemoryStream; for any other type the as cast
            // gives null and the method returns null.
            using (var ms = System.Windows.Clipboard.GetData("WZSHORTCUTCUSTOMFORMAT") as MemoryStream)
            {
                if (ms != null)
                {
                    var shortcutData = new WZSHORTCUTCUSTOMFORMAT();
                    // Only the marshalled size of the struct is used, so the stream must hold at
                    // least that many bytes, laid out like the struct, from its start.
                    int dataSize = Marshal.SizeOf(shortcutData);
                    IntPtr shortcutPtr = Marshal.AllocHGlobal(dataSize);
                    // The bytes are copied into unmanaged memory so PtrToStructure can rebuild the
                    // struct, including its string fields, from that native layout.
                    Marshal.Copy(ms.ToArray(), 0, shortcutPtr, dataSize);
                    // The unmanaged block is freed right after this copy, because the returned
                    // struct no longer refers to it.
                    shortcutData = (WZSHORTCUTCUSTOMFORMAT)Marshal.PtrToStructure(shortcutPtr, shortcutData.GetType());
                    Marshal.FreeHGlobal(shortcutPtr);

                    return shortcutData;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Create Shortcut
        /// </summary>
        /// <param name="destFolder">Folder the shortcut is created in</param>
        /// <param name="shortcutData">Shortcut data</param>
        /// <param name="shortcutPath">Full path of the created shortcut</param>
        private bool CreateShortcut(string destFolder, WZSHORTCUTCUSTOMFORMAT shortcutData, out string shortcutPath)
        {
            // The shortcut starts the same executable as the running process, so opening it
            // relaunches this program with the arguments below.
            string currentExeFullPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // Example: shortcutName "Docs" gives "Docs" + SHORTCUT_EXTENSION + ".lnk" inside
            // destFolder. An existing file with that name is overwritten by the save below.
            shortcutPath = Path.Combine(destFolder, shortcutData.shortcutName + Resources.SHORTCUT_EXTENSION + ".lnk");
            // Builds /navigatetopath "creator{sep}auth{sep}nick{sep}folder{sep}entry", where each
            // field is escaped so that quotes inside it do not end the argument early.
            StringBuilder sb = new StringBuilder("/navigatetopath \"");
            sb.Append(EscapeQuotedArgumentValue(shortcutData.pickerCreatorId));
            sb.Append(ShortcutArgumentSeparator);
            sb.Append(EscapeQuotedArgumentValue(shortcutData.pickerAuthId));
            sb.Append(ShortcutArgumentSeparator);
            sb.Append(EscapeQuotedArgumentValue(shortcutData.authNickName));
            sb.Append(ShortcutArgumentSeparator);
            sb.Append(EscapeQuotedArgumentValue(shortcutData.navigateFolderId));
            sb.Append(ShortcutArgumentSeparator);
            sb.Append(EscapeQuotedArgumentValue(shortcutData.selectedEntryId));
            sb.Append("\"");

            IShellLinkW shellLink = new ShellLink() as IShellLinkW;
            // SetPath, SetArguments and Save return HRESULTs, and zero (S_OK) means success. The
            // && stops at the first failure, and any failure makes the method return false.
            if (shellLink.SetPath(currentExeFullPath) == 0u &&
                shellLink.SetArguments(sb.ToString()) == 0u)
            {
                IPersistFile persistFile = shellLink as IPersistFile;
                // IPersistFile.Save writes the link file to disk; true makes shortPath the link's
                // current file.
                if (persistFile.Save(shortcutPath, true) == 0u)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Escape quotes in a value placed inside a quoted command line argument
        /// </summary>
        private static string EscapeQuotedArgumentValue(string value)
        {
            // Null and empty values are returned unchanged; StringBuilder.Append then adds
            // nothing, so that field is empty between its separators.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Each run of backslashes that ends in a quote gets its backslashes doubled and the
            // quote escaped. Example: a"b becomes a\"b, and a\"b (one backslash before the quote)
            // becomes a\\\"b, which Windows command-line parsing reads back as the original text.
            return Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
        }

        /// <summary>
        /// Switches the watcher wrapper on or off for the current folder's system path.
        /// </summary>
        public void EnableSystemWatcher(bool enable)
        {
            _fileSystemWatcher.Enable(enable, this.CurrentFolder.SystemPath);
        }

        private void FileSystemWatcher_EventHandle(object sender, FileSystemEventArgs e)
        {
            DoFileSystemEventHandle(sender, e);
        }
        /// <summary>
        /// Runs the same refresh as a watcher event but without event data, so there is no delay
        /// and no rename filter.
        /// </summary>
        public void UpdateHiddenItems()
        {
            DoFileSystemEventHandle();
        }

        /// <summary>
        /// Both parameters default to null so UpdateHiddenItems can use the same refresh path.
        /// </summary>
        private void DoFileSystemEventHandle(object sender = null, FileSystemEventArgs e = null)
        {
            // A rename whose old full path differs from the watched path calls Continue on the
            // watcher wrapper and returns without reloading the list.
            if (sender is FileSystemWatcher && e is RenamedEventArgs &&
                e.ChangeType == WatcherChangeTypes.Renamed &&
                (sender as FileSystemWatcher).Path != (e as RenamedEventArgs).OldFullPath)
            {
                _fileSystemWatcher.Continue();
                return;
            }

            // Deleted events wait 300 ms before the refresh; every other event and the
            // parameterless call run at once.
            Utils.DelayExecute(e != null && e.ChangeType == WatcherChangeTypes.Deleted ? 300 : 0, CancellationToken.None, () =>
            {
                if (this.Dispatcher != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        string[] entryIds = null;
                        // The ids of the current selection are collected so the refreshed list can
                        // select the same entries again; with nothing selected, null is passed.
                        if (FilesSortListBox.SelectedItems != null && FilesSortListBox.SelectedItems.Count > 0)
                        {
                            int size = FilesSortListBox.SelectedItems.Count;
                            entryIds = new string[size];
                            for (int i = 0; i < size; ++i)
                            {
                                entryIds[i] = (FilesSortListBox.SelectedItems[i] as WpfCloudEntry).Entry.Id;
                            }
                        }

                        // The reload runs on the UI thread through Dispatcher.Invoke, because it
                        // reads and changes the list box.
                        this.FolderListAndFocus(CurrentFolder, entryIds, false);
                    });
                }
            });
        }

        /// <summary>
        /// Updates the visible list after an undo moves or renames an entry. Each side is applied
        /// only when that entry's parent is the current folder and its picker auth id matches the
        /// current picker's.
        /// </summary>
        private void UndoOnChange(ICloudEntry oldEntry, ICloudEntry newEntry, string oldPickerAuthId, string newPickerAuthId)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Old entry: its row is removed when it lived in the folder now shown under
                    // the same account. Only the first row with that id is removed.
                    if (oldEntry != null && oldEntry.Parent != null && CurrentFolder.Entry != null && CurrentFolder.Entry.Entry != null && oldEntry.Parent.Id == CurrentFolder.Entry.Entry.Id && CurrentFolder.Entry.Picker.PickerAuthId == oldPickerAuthId)
                    {
                        foreach (var entry in CurrentFolder.Entries)
                        {
                            if ((entry as WpfCloudEntry).Entry != null && (entry as WpfCloudEntry).Entry.Entry != null && (entry as WpfCloudEntry).Entry.Entry.Id == oldEntry.Id)
                            {
                                CurrentFolder.Entries.Remove(entry as WpfCloudEntry);
                                break;
                            }
                        }
                    }
                    // New entry: any row with the same id is removed first, so adding the rebuilt
                    // row leaves exactly one row for that id.
                    if (newEntry != null && newEntry.Parent != null && CurrentFolder.Entry != null && CurrentFolder.Entry.Entry != null && newEntry.Parent.Id == CurrentFolder.Entry.Entry.Id && CurrentFolder.Entry.Picker.PickerAuthId == newPickerAuthId)
                    {
                        foreach (var entry in CurrentFolder.Entries)
                        {
                            if ((entry as WpfCloudEntry).Entry != null && (entry as WpfCloudEntry).Entry.Entry != null && (entry as WpfCloudEntry).Entry.Entry.Id == newEntry.Id)
                            {
                                CurrentFolder.Entries.Remove(entry as WpfCloudEntry);
                                break;
                            }
                        }

                        // Anything that is not an ICloudFile is handled as a folder and wrapped
                        // through CreatePickerFolder, using the current folder as parent and its
                        // icon images.
                        if (newEntry is ICloudFile)
                        {
                            BasePickerFile pickerFile = CurrentFolder.Entry.Picker.CreatePickerFile(newEntry as ICloudFile, CurrentFolder.Entry as IPickerFolder, CurrentFolder.Entry.IconImages);
                            CurrentFolder.Entries.Add(new WpfCloudFile(pickerFile, CancellationToken.None));
                        }
                        else
                        {
                            BasePickerFolder pickerFolder = CurrentFolder.Entry.Picker.CreatePickerFolder(newEntry as ICloudFolder, CurrentFolder.Entry as IPickerFolder, CurrentFolder.Entry.IconImages);
                            CurrentFolder.Entries.Add(new WpfCloudFolder(pickerFolder, CancellationToken.None));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Moves a single selection forward or backward and wraps at both ends. Nothing happens
        /// when nothing is selected or the list is empty.
        /// </summary>
        public void SelectNextItemExecuteAction(bool next)
        {
            if (FilesSortListBox.SelectedIndex == -1 || FilesSortListBox.Items.Count == 0)
            {
                return;
            }

            // Example with 5 items: index 4 going next becomes 5 and wraps to 0; index 0 going
            // back becomes -1 and wraps to 4.
            int selectIndex = FilesSortListBox.SelectedIndex + (next ? 1 : -1);
            if (selectIndex < 0)
            {
                selectIndex = FilesSortListBox.Items.Count - 1;
            }
            else if (selectIndex >= FilesSortListBox.Items.Count)
            {
                selectIndex = 0;
            }

            if (selectIndex >= 0 && selectIndex < FilesSortListBox.Items.Count)
            {
                FilesSortListBox.SelectedItems.Clear();
                FilesSortListBox.SelectedItems.Add(FilesSortListBox.Items[selectIndex]);

                // Scrolling and then forcing a layout pass lets the newly selected item's
                // container be realised and shown right away.
                FilesSortListBox.ScrollIntoView(FilesSortListBox.SelectedItem);
                FilesSortListBox.UpdateLayout();
            }
        }

        /// <summary>
        /// Returns true only when the current folder can still be browsed. When it cannot, a
        /// warning is usually shown and the pane goes back to its root page; a null CurrentFolder
        /// just returns false.
        /// </summary>
        public bool CheckCurrentFolderAvailable()
        {
            if (CurrentFolder != null)
            {
                // The virtual shared-files folder uses its own check instead of the authorization
                // and existence tests below.
                if (CurrentFolder.Entry is VirtualSharedFilesFolder)
                {
                    // Fails only when no picker of that type is registered and ShowSharedFilesDlg
                    // returns false; the dialog is not shown when such a picker exists.
                    if (PickerManager.Instance.GetPickers(PickerType.OneDrive).Length == 0 && !(CurrentFolder.Entry as VirtualSharedFilesFolder).ShowSharedFilesDlg())
                    {
                        BackToFilePaneRootPage(back: false);
                        return false;
                    }
                }
                else
                {

                    #region authorization

                    // An authorization failure has already shown its warning and gone back to the
                    // root page inside CheckIsAuthorized.
                    if (!CheckIsAuthorized())
                    {
                        return false;
                    }

                    #endregion

                    #region folder existence

                    // With no related tab item, the existence check is skipped and the folder
                    // counts as available.
                    var stackItem = this._filePaneViewModel.GetRelatedTabItem(this);
                    if (stackItem != null)
                    {
                        // The tab's own folder is checked when it has one, and otherwise the
                        // current folder.
                        var browseCurrentFolder = stackItem.TabItemFolder ?? CurrentFolder;
                        bool folderNotExist = false;
                        // A folder with an empty SystemPath is never marked missing here, apart
                        // from the virtual tree check below.
                        if (_picker.Type != PickerType.Virtual && !string.IsNullOrEmpty(browseCurrentFolder.SystemPath))
                        {
                            if (_picker.Type == PickerType.PersonalStorageCenter)
                            {
                                CloudStorageService.ICloudFolder folder = null;
                                try
                                {
                                    // For this picker type, the folder counts as missing only when
                                    // the lookup throws; a lookup that returns without throwing
                                    // counts as found.
                                    folder = CloudStoragePicker.PickerManager.Instance.GetLocalPicker(PickerType.PersonalStorageCenter).ServiceInternal.GetFolderById(browseCurrentFolder.SystemPath, null);
                                }
                                catch
                                {
                                    // The assignment never completed when the exception was
                                    // thrown, so folder is still null here and the folder is
                                    // marked missing.
                                    if (folder == null)
                                    {
                                        folderNotExist = true;
                                    }
                                }
                            }
                            else
                            {
                                // Other non-virtual pickers test the local path on disk with the
                                // shell's PathFileExists.
                                folderNotExist = !ShellAPI.NativeMethods.PathFileExists(browseCurrentFolder.SystemPath);
                            }
                        }
                        
                        // Virtual pickers count as missing when the folder is no longer in the
                        // tree data; other pickers use the result computed above.
                        if ((_picker.Type == PickerType.Virtual && !WpfDataManager.Instance.CheckIfInTreeData(browseCurrentFolder)) || (_picker.Type != PickerType.Virtual && folderNotExist))
                        {

                            // When this pane's tab is not the active one, false is returned
                            // without showing a warning or leaving the folder.
                            if (RootViewModel.GetCurrentTabItem() != stackItem)
                            {
                                return false;
                            }

                            ImageSource imageSourceIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                            System.Drawing.SystemIcons.Warning.Handle,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                            // For virtual pickers, the message path is prefixed with the account
                            // display name and a separator, for example "Name\Folder\Sub".
                            string destPath = browseCurrentFolder.Entry.FullPath;
                            if (_picker.Type == PickerType.Virtual)
                            {
                                string virtualAuthName = PickerManager.Instance.GetPickerDisplayInfo(_picker.PickerCreatorId, _picker.PickerAuthId, _picker.AuthNickName);
                                destPath = $"{virtualAuthName}{System.IO.Path.DirectorySeparatorChar}{destPath}";
                            }
                            FlatMessageBox.ShowDialog(Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_FOLDER_NOT_EXIST, destPath), imageSourceIcon, Resources.IDENTIFYKEY_OK, null, false);
                            BackToFilePaneRootPage(back: false);

                            return false;
                        }
                    }

                    #endregion
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only virtual pickers are checked, and only against PickerManager's authorization state
        /// for their auth id; every other picker type passes.
        /// </summary>
        public bool CheckIsAuthorized()
        {
            // A signed-out virtual account shows a warning naming the account nickname, goes back
            // to the root page and returns false.
            if (_picker.Type == PickerType.Virtual && !CloudStoragePicker.PickerManager.Instance.IsAuthorized(_picker.PickerAuthId))
            {
                ImageSource imageSourceIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                System.Drawing.SystemIcons.Warning.Handle,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_CLOUD_LOGED_OUT, _picker.AuthNickName), imageSourceIcon, Resources.IDENTIFYKEY_OK, null, false);
                BackToFilePaneRootPage(back: false);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Select Corresponded BasePickerFolder Item In Tree View
        /// </summary>
        /// <param name="includeUnExpaded">Include UnExpaded item or not</param>
        private void SelectItemInTreeView(bool includeUnExpaded)
        {
            // Delegates to the tree view control; includeUnExpaded is passed on unchanged.
            FilesTreeView.SelectCurrentFolderInTreeView(includeUnExpaded);
        }


        /// <summary>
        /// List all tree items from root to the currnet entry.
        /// Asynchronously list all folders.
        /// Release UI thread.
        /// </summary>
        /// <param name="path">The current tree path </param>
        /// <returns>Task</returns>
        private Task ListAllFolders(IList<WpfCloudFolder> path, CancellationToken cancellationToken)
        {
            // Wraps the step-by-step listing in a task that completes when every folder on the
            // path has been listed, or is canceled.
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                // A token canceled before the start cancels the task without listing anything.
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }

                // List All Folders from Root, Last Folder is the Current
                ListAllFoldersRecursion(tcs, path, 0, cancellationToken);
            });
        }

        /// <summary>
        /// A helper function for asynchronously listing tree folders.
        /// </summary>
        /// <param name="tcs">TaskCompletionSource of type Void</param>
        /// <param name="path">The tree path</param>
        /// <param name="index">Index of the tree item to be listed asynchronously</param>
        private void ListAllFoldersRecursion(TaskCompletionSource<VoidTaskResult> tcs, IList<WpfCloudFolder> path, int index, CancellationToken cancellationToken)
        {
            // Cancellation is checked before each folder, so a cancel between steps stops the
            // chain at the next folder.
            if (cancellationToken.IsCancellationRequested)
            {
                tcs.SetCanceled();
                return;
            }

            // Past the last index, the whole path is done and the shared task completes; an empty
            // path completes at once.
            if (index >= path.Count)
            {
                tcs.SetResult();
                return;
            }

            // Folders are listed strictly one at a time from root to leaf. The next folder starts
            // from the continuation of the previous folder's ListAsync.
            path[index].ListAsync(Owner, cancellationToken).ContinueWithTCS(tcs, () =>
            {
                ListAllFoldersRecursion(tcs, path, index + 1, cancellationToken);
            });
        }

        /// <summary>
        /// A helper function for asynchronously selecting tree items in tree view.
        /// </summary>
        /// <param name="tcs">TaskCompletionSource of type Void</param>
        /// <param name="path">The tree path</param>
        /// <param name="index">Index of the tree item to be selected asynchronously</param>
        /// <param name="treeViewItem">Current ItemsControl of tree view</param>
        private void SelectTreeItemRecursion(TaskCompletionSource<VoidTaskResult> tcs, IList<WpfCloudFolder> path, int index, ItemsControl treeViewItem)
        {
            // Walks the path one level at a time, with each found container used as the parent for
            // the next lookup; reaching the end completes the task.
            if (index >= path.Count)
            {
                tcs.SetResult();
                return;
            }

            // An entry missing from the tree data ends the walk with success rather than an error,
            // leaving the levels found so far expanded and selected.
            var item = WpfDataManager.Instance.FindEntry(path[index]);
            if (item == null)
            {
                tcs.SetResult();
                return;
            }

            // Waits until the parent's child containers exist before looking for this level's
            // item.
            GetItemAfterLayOut(treeViewItem, item).ContinueWithTCS(tcs, (findItem) =>
            {
                if (findItem == null)
                {
                    tcs.SetResult();
                    return;
                }

                // Expanding makes the next level's containers get generated; selecting and
                // BringIntoView keep the current level visible as the walk goes deeper.
                findItem.IsExpanded = true;
                findItem.IsSelected = true;
                findItem.BringIntoView();

                // The found item becomes the parent searched at the next index.
                SelectTreeItemRecursion(tcs, path, index + 1, findItem);
            });
        }

        /// <summary>
        /// Get a tree view item immediately after lay out
        /// </summary>
        /// <param name="parent">ItemsControl parent</param>
        /// <param name="target">Target tree view item</param>
        private Task<TreeViewItem> GetItemAfterLayOut(ItemsControl parent, WpfTreeEntry target)
        {
            // Resolves to the TreeViewItem whose data is target once the parent's containers
            // exist, or to null when none is found.
            return TaskFactoryExtension.StartNewTCS<TreeViewItem>(Task<TreeViewItem>.Factory, tcs =>
            {
                TreeViewItem found = null;
                // Measuring with unlimited size asks the parent to lay out and generate its item
                // containers now.
                parent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Error is handled like ContainersGenerated, so a failed generation still ends the
                // wait and a search is tried.
                if (parent.ItemContainerGenerator.Status == GeneratorStatus.Error ||
                    parent.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    // The search goes breadth-first through visual children and matches on
                    // DataContext reference equality with target.
                    found = parent.FindVisualChildWithBFS<TreeViewItem>(o => o.DataContext == target);

                    tcs.SetResult(found);
                }
                else
                {
                    // This is necessary, because ItemContainerGenerator.ContainerFromItem()
                    // may return an empty container after just expanding a TreeViewItem.

                    EventHandler handler = null;
                    // This handler ignores status changes until generation has finished or failed.
                    handler = (sc, ec) =>
                    {
                        if (parent.ItemContainerGenerator.Status != GeneratorStatus.Error &&
                            parent.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                        {
                            return;
                        }

                        // The handler unsubscribes before finishing so the task is completed only
                        // once.
                        parent.ItemContainerGenerator.StatusChanged -= handler;
                        // ContainerFromItem is tried first; the visual search is the fallback when
                        // it returns nothing.
                        found = parent.ItemContainerGenerator.ContainerFromItem(target) as TreeViewItem;
                        if (found == null)
                        {
                            found = parent.FindVisualChildWithBFS<TreeViewItem>(o => o.DataContext == target);
                        }

                        tcs.SetResult(found);
                    };

                    // A parent whose DataContext is a tree entry does not wait for status changes.
                    // Its inner UI object is resolved to a cloud folder, and that folder's
                    // container is looked up.
                    if (parent.DataContext is WpfTreeEntry treeHeader)
                    {
                        // The continuation runs only when the lookup completes successfully, and
                        // it runs on the captured synchronization context so container access
                        // stays on the UI thread.
                        this.GetWpfCloudFolderFromUIObject(treeHeader.InnerUIObject)
                            .ContinueWith(task =>
                            {
                                // The container is looked up for the resolved folder, while the
                                // fallback search still matches target.
                                found = parent.ItemContainerGenerator.ContainerFromItem(task.Result) as TreeViewItem;
                                if (found == null)
                                {
                                    found = parent.FindVisualChildWithBFS<TreeViewItem>(o => o.DataContext == target);
                                }

                                tcs.SetResult(found);
                                parent.ItemContainerGenerator.StatusChanged -= handler;
                            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                        return;
                    }

                    // The handler is attached only when generation is still pending and the parent
                    // is not a tree entry header.
                    parent.ItemContainerGenerator.StatusChanged += handler;
                }
            });
        }

        #endregion

        #region FilePane Event Handle

        /// <summary>
        /// Removes deleted entries from the visible list without a full reload, on the UI thread.
        /// </summary>
        private void FilePane_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(() =>
                {
                    WpfCloudEntry parentEntry = wpfDeletedEventArgs.ParentEntry;
                    WpfCloudEntry[] deletedEntries = wpfDeletedEventArgs.DeletedEntries;

                    // Only a delete inside the folder now shown changes the list; deletes in other
                    // folders are ignored.
                    if (CurrentFolder.ID == parentEntry.ID)
                    {
                        // Entries are matched by ID. Example: deleting ids A and C from a list
                        // with A, B and C leaves B. The matches are copied to a list first so
                        // Entries is not changed while it is being enumerated.
                        List<UIObject> uiObjectsToDelete = CurrentFolder.Entries.Where((entry) => deletedEntries.Any((entry1) => entry1.ID == entry.ID)).ToList();
                        if (uiObjectsToDelete != null && uiObjectsToDelete.Count > 0)
                        {
                            foreach (var entryToDelete in uiObjectsToDelete)
                            {
                                CurrentFolder.Entries.Remove(entryToDelete);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Applies a rename to the visible list without a full reload by swapping the old entry for
        /// the new one on the UI thread.
        /// </summary>
        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(() =>
                {
                    WpfCloudEntry parentEntry = wpfRenamedEventArgs.ParentEntry;
                    string oldEntryId = wpfRenamedEventArgs.OldEntryId;
                    WpfCloudEntry newEntry = wpfRenamedEventArgs.NewEntry;

                    // Only renames inside the folder now shown are applied.
                    if (CurrentFolder.ID == parentEntry.ID)
                    {
                        // Every row with the old id is collected, so any duplicates are removed as
                        // well.
                        List<UIObject> uiObjectsToRename = CurrentFolder.Entries.Where((entry) => entry.ID == oldEntryId).ToList();
                        if (uiObjectsToRename != null && uiObjectsToRename.Count > 0)
                        {
                            foreach (var entryToRename in uiObjectsToRename)
                            {
                                CurrentFolder.Entries.Remove(entryToRename);
                            }
                            // The renamed entry is added at the end, and only when at least one
                            // old row was found; a rename with no matching row adds nothing.
                            CurrentFolder.Entries.Add(newEntry);
                        }
                    }
                });
            }
        }

        #endregion
    }
}
