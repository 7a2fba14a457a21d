/*
 * Extends the file pane list with cloud-specific behavior. It builds download lists from the
 * selection, from all items, or from the target of a selected link. It routes stylus gestures to
 * selection, pane resizing, panning or drag-and-drop, and keeps PreviewItem in step with the
 * selection. Init must run before the control loads: it stores the callback, page and
 * recent-folder action, hooks Loaded and the key handlers, and creates the selection list that
 * OnSelectionChanged uses. The key handlers record Ctrl and Shift, which SetPreViewItem reads to
 * choose a preview after a Ctrl-click deselect, and DoDragDrop also passes the current folder to
 * the recent-folder action.
 */
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStorageService;
using CloudStoragePickerPaneUI.V260.WPFUI.Controls;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using CloudStoragePickerPaneUI.Properties;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    public class CloudPaneListView : FilePaneListView
    {
        /// <summary>
        /// Receives the shown folder after a drag-and-drop started through DoDragDrop; when Init
        /// gets null, AddCurrentFolderToRecent does nothing.
        /// </summary>
        private Action<WpfCloudFolder> _addRecentFolder;
        /// <summary>
        /// Created in the Loaded handler with this list as its target.
        /// </summary>
        private ListViewSelector _dragSelector;
        private bool _isDoubleClick = false;
        private Page _page;
        /// <summary>
        /// Set from the FilePaneView given to Init, and handed to the context-menu scroll viewer
        /// once the control has loaded.
        /// </summary>
        private ISlideScrollBarNotifier _slidScrollBarNotifier = null;
        /// <summary>
        /// Set and cleared by the KeyDown and KeyUp handlers; SetPreViewItem reads this flag and
        /// _ctrlKeyPressed to detect a Ctrl-only deselect.
        /// </summary>
        private bool _shiftKeyPressed;
        private bool _ctrlKeyPressed;
        /// <summary>
        /// Selected entries in the order they were added. SyncSelectedItem keeps it in step, and it
        /// is cleared when the selection becomes empty; its last element is the fallback preview
        /// item.
        /// </summary>
        private List<WpfCloudEntry> _selectedItemsList;
        public bool IsDoubleClick
        {
            get { return this._isDoubleClick; }
            set { this._isDoubleClick = value; }
        }

        /// <summary>
        /// Entry shown in the preview. It is set on selection changes and cleared when nothing is
        /// selected or the callback's preview check fails.
        /// </summary>
        public static readonly DependencyProperty PreviewItemProperty =
          DependencyProperty.Register("PreviewItem", typeof(WpfCloudEntry), typeof(CloudPaneListView));

        public WpfCloudEntry PreviewItem
        {
            get { return (WpfCloudEntry)GetValue(PreviewItemProperty); }
            set { SetValue(PreviewItemProperty, value); }
        }

        /// <summary>
        /// Defaults to 1.0 when not set.
        /// </summary>
        public static readonly DependencyProperty SizeColumnWidthProperty = DependencyProperty.Register(
       "SizeColumnWidth", typeof(double), typeof(CloudPaneListView), new FrameworkPropertyMetadata(Convert.ToDouble(1)));

        /// <summary>
        /// Width scale for the item listed.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double SizeColumnWidth
        {
            get { return (double)GetValue(SizeColumnWidthProperty); }
            set { SetValue(SizeColumnWidthProperty, value); }
        }
        /// <summary>
        /// Returns the callback stored by Init.
        /// </summary>
        public IWpfCallback CallBack
        {
            get { return this._callback; }
        }

        /// <summary>
        /// Must be called once, before the control loads: the Loaded handler reads _page and
        /// _slidScrollBarNotifier, and OnSelectionChanged needs _selectedItemsList. The refresh,
        /// delete and filter actions go to the base Init together with the callback.
        /// </summary>
        public void Init(FilePaneView filePaneView, Page page, IWpfCallback callback, Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete, Action<WpfCloudFolder> addRecentFolder)
        {
            this._callback = callback;
            this._page = page;
            this._addRecentFolder = addRecentFolder;
            this.Loaded += this.OnCloudPaneListBox_Loaded;
            this.Init(refreshContents, deleteContents, filterDelete, callback);

            this._slidScrollBarNotifier = filePaneView;
            this.KeyDown += this.CloudPaneListView_KeyDown;
            this.KeyUp += this.CloudPaneListView_KeyUp;
            _shiftKeyPressed = false;
            _ctrlKeyPressed = false;
            _selectedItemsList = new List<WpfCloudEntry>();
        }

        private void OnCloudPaneListBox_Loaded(object sender, EventArgs e)
        {
            // The scroll viewer is searched for in the visual tree here because the control's
            // visual children are available once it has loaded.
            FilePaneCloudContextMenuScrollViewer filePaneCloudContextMenuScrollViewer = VisualTreeHelperUtils.FindVisualChild<FilePaneCloudContextMenuScrollViewer>(this, null);
            if (filePaneCloudContextMenuScrollViewer != null)
            {
                filePaneCloudContextMenuScrollViewer.Init(this._page, this._slidScrollBarNotifier);
                // PageViewModel comes from the page's DataContext, so this cast assumes that
                // object implements IFilePaneCloudViewModel.
                filePaneCloudContextMenuScrollViewer.ContextMenuViewModel = (PageViewModel as IFilePaneCloudViewModel).ContextMenuViewModel;
            }
            _dragSelector = new ListViewSelector(this);
        }

        #region DownloadList
        /// <summary>
        /// Resolves the first selected entry, read as a link file, to the entry its target shell
        /// item refers to. Each local picker type is asked in turn for an entry matching the shell
        /// item. If none matches, the shell item is turned into a file system path and looked up in
        /// the FileSystem picker as a file or folder. The result is a one-item list, or an empty
        /// list when any selected entry is being renamed or no target is found.
        /// </summary>
        public DownloadList CreateDownloadListForSelectedLinkFile()
        {
            var entries = GetSelectedEntries();
            if (!Array.Exists(entries, entry => (entry as WpfCloudEntry).IsEditingNameMode))
            {
                IPickerFile entry = (entries[0] as WpfCloudEntry).Entry as IPickerFile;
                ShellAPI.IShellItem shellItem = entry.TargetShellItem;
                Picker picker = null;
                ICloudEntry cloudEntry = null;
                // Stops at the first picker type whose local service recognizes the shell item, so
                // picker still holds that picker when the download item is built.
                foreach (PickerType type in PickerTypeHelper.GetValues())
                {
                    picker = PickerManager.Instance.GetLocalPicker(type);
                    if (picker != null)
                    {
                        cloudEntry = ((ILocalService)picker.ServiceInternal).TryGetEntryByShellItem(shellItem);
                    }

                    if (cloudEntry != null)
                        break;
                }

                if (cloudEntry == null)
                {
                    picker = PickerManager.Instance.GetLocalPicker(PickerType.FileSystem);
                    if (picker != null)
                    {
                        var sb = new System.Text.StringBuilder(512);
                        IntPtr pidl;
                        // Gets an ID list for the shell item so its path can be read. A zero
                        // return from SHGetPathFromIDListW means there is no file system path, and
                        // the lookup is skipped.
                        ShellAPI.NativeMethods.SHGetIDListFromObject(shellItem, out pidl);
                        if (ShellAPI.NativeMethods.SHGetPathFromIDListW(pidl, sb) != 0)
                        {
                            string path = sb.ToString();
                            if (entry.TargetIsFileSystemFile)
                            {
                                cloudEntry = picker.ServiceInternal.GetFileById(path);
                            }
                            else if (entry.TargetIsFileSystemFolder)
                            {
                                cloudEntry = picker.ServiceInternal.GetFolderById(path);
                            }
                        }
                    }
                }

                if (cloudEntry != null)
                {
                    // When the callback asks for directory structure, the target folder is the
                    // link target's parent directory (a target C:\Docs\a.txt gives C:\Docs);
                    // otherwise it is empty.
                    return new DownloadList(new DownloadItem[]
                   {
                         new DownloadItem(picker, cloudEntry,
                             _callback.OnCreateDownloadList() ? System.IO.Path.GetDirectoryName(entry.TargetSystemPath) : string.Empty)
                   });
                }
            }

            return new DownloadList(new DownloadItem[0]);
        }

        /// <summary>
        /// Builds download items for the current selection; sharedFileLoadRealFullPath is only
        /// passed on for entries in the shared files folder.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            var entries = GetSelectedEntries();
            DownloadList downloadList = new DownloadList();
            return this.CreateDownloadList(entries, downloadList, sharedFileLoadRealFullPath);
        }

        /// <summary>
        /// Copies the items collection into an array so it can go through the same path as a
        /// selection.
        /// </summary>
        public DownloadList CreateDownloadListForAllEntries()
        {
            var entries = new object[this.Items.Count];
            this.Items.CopyTo(entries, 0);
            DownloadList downloadList = new DownloadList();
            return this.CreateDownloadList(entries, downloadList);
        }

        /// <summary>
        /// Turns each entry into a download item made of a local target folder and the entry's
        /// readable path. When the callback asks for directory structure, the target folder starts
        /// as the chain of names of the shown folder and its parents. Local entries and search
        /// results then replace it, entry by entry. Entries in the shared files folder are built by
        /// VirtualSharedFilesFolder; a logged-out cloud shows a warning, and a failure can stop the
        /// share.
        /// </summary>
        private DownloadList CreateDownloadList(object[] entries, DownloadList downloadList, bool sharedFileLoadRealFullPath = false)
        {
            var localTargetFolderPath = string.Empty;
            var folder = this.DataContext as WpfCloudFolder;
            var downloadDirectoryStructure = _callback.OnCreateDownloadList();
            if (downloadDirectoryStructure)
            {
                // Append routine path to /localTargetFolderPath/
                for (IPickerFolder parent = folder.PickerFolder;
                    parent != null && parent.Entry != null;
                    parent = parent.Parent)
                {
                    localTargetFolderPath = parent.Name + "\\" + localTargetFolderPath;
                }
            }

            // All or nothing: if any entry lacks an Entry, no items are added and the returned
            // list stays empty.
            if (!Array.Exists(entries, entry => (entry as WpfCloudEntry).Entry == null))
            {
                for (var i = 0; i < entries.Length; ++i)
                {
                    var entry = entries[i] as WpfCloudEntry;

                    var systemPath = entry.Entry.GenerateReadblePath();

                    // A local entry's target folder becomes its own readable path. In a search
                    // folder the first segment is stripped, so C:\Docs\a.txt becomes Docs\a.txt,
                    // and a path with no separator is kept whole because IndexOf gives -1 plus 1,
                    // which is 0. Since localTargetFolderPath is shared across iterations, this
                    // value carries over to later entries.
                    if (entry.Picker.Type == PickerType.Local)
                    {
                        if (folder.IsSearchFolder)
                        {
                            var index = systemPath.IndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
                            // Remove root
                            systemPath = systemPath.Substring(index);
                        }
                        localTargetFolderPath = systemPath;
                    }

                    // Tests the shown folder rather than the entry, so the result is the same for
                    // every entry in the list.
                    if ((this.DataContext as WpfCloudFolder).Entry is VirtualSharedFilesFolder)
                    {
                        try
                        {
                            var item = VirtualSharedFilesFolder.CreateDownloadItem(entry.Entry as IPickerEntry,
                                localTargetFolderPath, systemPath, sharedFileLoadRealFullPath);
                            // A null item means the entry's cloud is logged out. The user is
                            // warned with the cloud name, the pane goes back to its root, and the
                            // entry is skipped.
                            if (item == null)
                            {
                                var viewModel = this.PageViewModel as IFilePaneCloudViewModel;
                                if (viewModel != null)
                                {
                                    var cloudName = VirtualSharedFilesFolder.GetDownLoadItemCloudName(entry.Entry as IPickerEntry);
                                    FlatMessageWindows.DisplayWarningMessage(viewModel.Owner,
                                        string.Format(Properties.Resources.WARNING_CLOUD_LOGED_OUT, cloudName));
                                    viewModel.BackFilePaneRootViewAction();
                                }
                            }
                            else
                            {
                                downloadList.Add(item);
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure shows a not-found message with the entry's name. Sharing
                            // of that entry is then stopped, unless the inner exception is a
                            // connection failure or a closed connection.
                            var viewModel = this.PageViewModel as IFilePaneCloudViewModel;
                            if (viewModel != null)
                            {
                                //display the exception and stop shareing
                                FlatMessageWindows.DipsplayExceptionMessage(viewModel.RootContext.Owner, new CloudFileNotFoundException(entry.Entry.Entry.Name));

                                List<WpfCloudEntry> selectedEntries = new List<WpfCloudEntry>();
                                selectedEntries.Add(entry);
                                if (!(e.InnerException is CloudConnectFailureException) && !(e.InnerException is CloudConnectionClosedException))
                                {
                                    viewModel.ContextMenuViewModel.StopShareExecuteAction(selectedEntries);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a search result that exists on disk, the target is built from the
                        // names of all its parents, outermost first. For example, parents Work
                        // inside Docs give Docs\Work\.
                        if (downloadDirectoryStructure && folder.IsSearchFolder)
                        {
                            if (System.IO.File.Exists(systemPath) || System.IO.Directory.Exists(systemPath))
                            {
                                StringBuilder builder = new StringBuilder();
                                for (var parent = entry.Entry.Parent; parent != null; parent = parent.Parent)
                                {
                                    builder.Insert(0, System.IO.Path.DirectorySeparatorChar).Insert(0, parent.Name);
                                }
                                localTargetFolderPath = builder.ToString();
                            }
                        }

                        // A search result missing on disk is downloaded into the path of its
                        // nearest parent that exists as a folder, or into no folder if none does.
                        if (folder.IsSearchFolder && !System.IO.File.Exists(systemPath) && !System.IO.Directory.Exists(systemPath))
                        {
                            string parentFullPath = string.Empty;
                            for (var parent = entry.Entry.Parent; parent != null; parent = parent.Parent)
                            {
                                if (System.IO.Directory.Exists(parent.SystemPath))
                                {
                                    parentFullPath = parent.SystemPath;
                                    break;
                                }
                            }
                            // Passes the found parent's full system path as the target folder,
                            // instead of the relative localTargetFolderPath.
                            downloadList.Add(new DownloadItem(entry.Picker, entry.Entry.Entry, parentFullPath, systemPath));
                        }
                        else
                        {
                            // Uses localTargetFolderPath as it stands now, which may come from the
                            // folder chain, from an earlier local entry or from the search branch
                            // above.
                            var item = new DownloadItem(entry.Picker, entry.Entry.Entry, localTargetFolderPath, systemPath);
                            downloadList.Add(item);
                        }
                    }
                }
            }

            return downloadList;
        }

        public bool isEmptyFolder()
        {
            return !HasItems;
        }
        #endregion

        #region Gesture
        /// <summary>
        /// Ends rename mode on the last selected entry before the base class handles the stylus
        /// button.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] entries = GetSelectedEntries();
            if (entries != null && entries.Length > 0 && entries[entries.Length - 1] is WpfCloudEntry)
            {
                WpfCloudEntry entry = entries[entries.Length - 1] as WpfCloudEntry;
                if (entry != null && entry.IsEditingNameMode)
                {
                    entry.IsEditingNameMode = false;
                }
            }
            base.OnStylusButtonDown(e);
        }

        /// <summary>
        /// Routes a stylus gesture; without _mp everything goes to the base class. A tap selects
        /// the touched item, a mostly horizontal flick resizes the file pane, a mostly vertical
        /// drag over a scrollable list starts panning, and other drags either continue resizing or
        /// drag the item. hor and ver are the start position minus the current position, and hor
        /// &gt; 0 is what ExpandFilePaneExecuteAction receives.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            // May be null; the tap, panning and drag-and-drop branches all require an item.
            var item = this.TouchItemRecord;
            if (e.SystemGesture == SystemGesture.Tap && item != null)
            {
                // Without Ctrl, a tap makes this item the only selection; with Ctrl, it toggles
                // the item, so Ctrl-tapping a selected item deselects it.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                {
                    UnselectAll();
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = !item.IsSelected;
                }
                item.Focus();
                base.OnStylusSystemGesture(e);
                return;
            }

            var current = e.GetPosition(ScrollViewer);
            var hor = _touchStartPos.X - current.X;
            var ver = _touchStartPos.Y - current.Y;

            if (e.SystemGesture == SystemGesture.Flick)
            {
                // Left or right is winning 
                if (PageViewModel != null && Math.Abs(hor) > Math.Abs(ver))
                {
                    // Setting _expandingMode lets later horizontal drags keep resizing the pane.
                    _expandingMode = true;
                    // positive : left to right, schrink File Pane
                    PageViewModel.ExpandFilePaneExecuteAction(hor > 0 ? true : false);
                    e.Handled = true;
                    return;
                }

                // if click too fast, the current position is not on Element, so hor and ver are 0. we should stop mouse event
                if (Math.Abs(hor) == 0 && Math.Abs(ver) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }

            if (e.SystemGesture == SystemGesture.Drag && Math.Abs(ver) > Math.Abs(hor)
                && ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible && item != null)
            {
                // Captures the stylus on the touched element, starts panning feedback on this
                // control's window handle, and feeds the position to _mp. Any exception from
                // ProcessMove is ignored, and the event is still marked handled.
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);

                _scrollingMode = true;
                NativeMethods.BeginPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle);
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)current.X, (float)current.Y);
                }
                catch
                {
                }
                e.Handled = true;
                return;
            }

            if (e.SystemGesture == SystemGesture.Drag)
            {
                // if click too fast, the current position is not on Element, so hor and ver are 0. we should stop mouse event
                if (Math.Abs(ver) == 0 && Math.Abs(hor) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }

                // Resizing continues only after a flick has set _expandingMode; a horizontal drag
                // without it falls through to drag-and-drop.
                if (PageViewModel != null && _expandingMode && Math.Abs(hor) > Math.Abs(ver))
                {
                    // positive : left to right, schrink File Pane
                    PageViewModel.ExpandFilePaneExecuteAction(hor > 0 ? true : false);
                    e.Handled = true;
                    return;
                }

                if (item == null)
                    return;

                // Dragging an unselected item makes it the only selection; dragging a selected
                // item keeps the whole selection.
                if (!item.IsSelected)
                {
                    this.UnselectAll();
                    item.IsSelected = true;
                }

                this.DoDragDrop();
                e.Handled = true;
                return;
            }
            base.OnStylusSystemGesture(e);
        }

        /// <summary>
        /// Reads the hosting page's DataContext, not this control's, so _page must have been set by
        /// Init.
        /// </summary>
        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                return _page.DataContext as FilePaneViewModelBase;
            }
        }

        /// <summary>
        /// Records the shown folder as recent after the drag-and-drop call returns.
        /// </summary>
        protected override void DoDragDrop()
        {
            DoDragDropInternal();
            AddCurrentFolderToRecent();
        }

        /// <summary>
        /// Starts panning in the same way as the vertical-drag branch of OnStylusSystemGesture,
        /// with the position the caller supplies.
        /// </summary>
        protected override void DoScroll(System.Windows.Point touchCurrentPos, StylusEventArgs e)
        {
            e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);

            _scrollingMode = true;
            NativeMethods.BeginPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle);
            try
            {
                _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
            }
            catch
            {
            }
        }

        /// <summary>
        /// When NeedFireSelectedChangedEvent is false, base handling, the preview and the panel
        /// updates are skipped, but _selectedItemsList is still kept in step. For a non-empty
        /// selection, SelectionMode is set to match the count only while base handling and the
        /// preview run, then restored: one selected item runs in Single mode, two or more in
        /// Multiple.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (this.SelectedItems.Count == 0)
            {
                if (NeedFireSelectedChangedEvent)
                {
                    base.OnSelectionChanged(e);

                    PreviewItem = null;
                }
                this._selectedItemsList.Clear();
            }
            else
            {
                SyncSelectedItem(e);
                if (NeedFireSelectedChangedEvent)
                {
                    SelectionMode selectionMode = this.SelectionMode;

                    if (this.SelectedItems.Count == 1)
                    {
                        this.SelectionMode = SelectionMode.Single;
                    }
                    else
                    {
                        this.SelectionMode = SelectionMode.Multiple;
                    }

                    base.OnSelectionChanged(e);

                    this.SetPreViewItem(e);

                    this.SelectionMode = selectionMode;
                }
            }

            // After each fired change, the manage, options and share panels on the list view model
            // are refreshed.
            if (NeedFireSelectedChangedEvent)
            {
                (this.PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetManageFilePanel();
                (this.PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetManageFilesOptions();
                (this.PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetShareFilePanel();
            }
        }

        /// <summary>
        /// Chooses the preview only if the callback's ValidateQuavoTorVersionForPreview passes;
        /// otherwise it clears it. A single added item becomes the preview. A Ctrl-only deselect
        /// (nothing added, something removed, Ctrl held and Shift not) picks, in display order, the
        /// first item that is SelectedItems[0] or SelectedItems[1]. Any other change goes to
        /// SetPreViewItemWhenMultiItemsAdded.
        /// </summary>
        private void SetPreViewItem(SelectionChangedEventArgs e)
        {
            if (this._callback.ValidateQuavoTorVersionForPreview())
            {
                if (e.AddedItems.Count == 1)
                {
                    PreviewItem = e.AddedItems[0] as WpfCloudEntry;
                }
                else if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 0 && this._ctrlKeyPressed && !this._shiftKeyPressed)
                {
                    // Scans in display order. If SelectedItems[0] is the fifth item and
                    // SelectedItems[1] is the second, the second becomes the preview.
                    foreach (var item in this.Items)
                    {
                        if ((this.SelectedItems.Count > 0 && this.SelectedItems[0] == item) ||
                            (this.SelectedItems.Count > 1 && this.SelectedItems[1] == item))
                        {
                            PreviewItem = item as WpfCloudEntry;
                            break;
                        }
                    }

                }
                else
                {
                    this.SetPreViewItemWhenMultiItemsAdded(e);
                }
            }
            else
            {
                this.PreviewItem = null;
            }
        }

        /// <summary>
        /// Scrolls the preview item into view and updates layout right away; does nothing when
        /// there is no preview.
        /// </summary>
        public void MakePreviewItemVisible()
        {
            if (this.PreviewItem != null)
            {
                this.ScrollIntoView(this.PreviewItem);
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Keeps the current preview while an entry with its ID is still in _selectedItemsList;
        /// otherwise the most recently added selected entry takes its place. With no preview,
        /// SelectedItem is used.
        /// </summary>
        private void SetPreViewItemWhenMultiItemsAdded(SelectionChangedEventArgs e)
        {
            if (this.PreviewItem != null)
            {
                if (!this._selectedItemsList.Exists((entry) => { return entry.ID == this.PreviewItem.ID; }))
                {
                    this.PreviewItem = _selectedItemsList[_selectedItemsList.Count - 1];
                }
            }
            else
            {
                this.PreviewItem = this.SelectedItem as WpfCloudEntry;
            }
        }

        /// <summary>
        /// Appends new selections and removes deselected ones, so the list stays ordered by when
        /// each item was selected.
        /// </summary>
        private void SyncSelectedItem(SelectionChangedEventArgs e)
        {
            for (int i = 0; i < e.AddedItems.Count; i++)
            {
                this._selectedItemsList.Add(e.AddedItems[i] as WpfCloudEntry);
            }

            if (e.RemovedItems.Count > 0)
            {
                for (int i = 0; i < e.RemovedItems.Count; i++)
                {
                    this._selectedItemsList.Remove(e.RemovedItems[i] as WpfCloudEntry);
                }
            }
        }

        /// <summary>
        /// Only Shift and Ctrl are tracked; the flags change on key events that reach this control.
        /// </summary>
        private void CloudPaneListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                this._shiftKeyPressed = true;
            }

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                this._ctrlKeyPressed = true;
            }
        }

        private void CloudPaneListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                this._shiftKeyPressed = false;
            }

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                this._ctrlKeyPressed = false;
            }
        }

        /// <summary>
        /// Passes DataContext as a WpfCloudFolder, which is null when the context is of another
        /// type.
        /// </summary>
        public void AddCurrentFolderToRecent()
        {
            if (_addRecentFolder != null)
            {
                _addRecentFolder (DataContext as WpfCloudFolder);
            }
        }
        #endregion
    }
}
