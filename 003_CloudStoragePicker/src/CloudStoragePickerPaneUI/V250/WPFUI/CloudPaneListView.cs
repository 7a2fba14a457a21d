/*
 * A WPF list view for the cloud file pane that turns the selected entries, every item, or a
 * selected link file into a DownloadList of DownloadItem objects. It also handles stylus input:
 * taps select items, horizontal flicks and drags expand or collapse the pane, vertical drags
 * scroll, and other drags start drag-and-drop. It keeps a preview item in step with the selection,
 * using its own list of selected entries and the Shift/Ctrl state it records from key events. Init
 * must run first, because it stores the page, the callback and the selection list. The page,
 * callback and selection list are then used by the Loaded handler, the download builders and
 * OnSelectionChanged. After each selection change the page view model's file, options and share
 * panels are refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.Properties;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
using CloudStorageService;
using VirtualSharedFilesFolder = CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder;
using VisualTreeHelperUtils = CloudStoragePickerPaneUI.V250.WPFUI.Controls.VisualTreeHelperUtils;
using FilePaneViewModelBase = CloudStoragePickerPaneUI.FilePanePageViewModelCore<CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FilePaneViewModel, CloudStoragePickerPaneUI.V250.WPFUI.WpfFileRootContext>;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    public class CloudPaneListView : FilePaneListView
    {
        #region fields

        /// <summary>
        /// Backing property for PreviewItem, which SetPreViewItem and
        /// SetPreViewItemWhenMultiItemsAdded set as the selection changes.
        /// </summary>
        public static readonly DependencyProperty PreviewItemProperty =
            DependencyProperty.Register("PreviewItem",
            typeof(WpfCloudEntry), typeof(CloudPaneListView));

        /// <summary>
        /// The default width is 1.0. Through the LengthConverter on SizeColumnWidth, values written
        /// in XAML can carry WPF length units such as "in" or "pt".
        /// </summary>
        public static readonly DependencyProperty SizeColumnWidthProperty =
                    DependencyProperty.Register("SizeColumnWidth", typeof(double),
                    typeof(CloudPaneListView), new FrameworkPropertyMetadata(Convert.ToDouble(1)));

        /// <summary>
        /// Supplied by Init and called by AddCurrentFolderToRecent with the folder shown in this
        /// list. It may be null, in which case nothing is recorded.
        /// </summary>
        private Action<WpfCloudFolder> _addRecentFolder;

        private ListViewSelector _dragSelector;
        private bool _isDoubleClick;
        private Page _page;
        /// <summary>
        /// Passed to the context-menu scroll viewer when the list is loaded.
        /// </summary>
        private ISlideScrollBarNotifier _slidScrollBarNotifier;

        private bool _shiftKeyPressed;
        private bool _ctrlKeyPressed;
        /// <summary>
        /// Selected entries in the order they were added, kept in step with the ListView by
        /// SyncSelectedItem. Its last element is therefore the most recently added entry, which the
        /// preview logic falls back to.
        /// </summary>
        private List<WpfCloudEntry> _selectedItemsList;
        #endregion fields

        #region properties

        public bool IsDoubleClick
        {
            get { return _isDoubleClick; }
            set { _isDoubleClick = value; }
        }

        public WpfCloudEntry PreviewItem
        {
            get { return (WpfCloudEntry)GetValue(PreviewItemProperty); }
            set { SetValue(PreviewItemProperty, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double SizeColumnWidth
        {
            get { return (double)GetValue(SizeColumnWidthProperty); }
            set { SetValue(SizeColumnWidthProperty, value); }
        }

        public IWpfCallback CallBack
        {
            get { return _callback; }
        }
        #endregion properties

        /// <summary>
        /// Stores the page, callback and recent-folder action, then hooks Loaded and the key
        /// events. It must run before the list is loaded or its selection changes, because the
        /// Loaded handler reads _page and _slidScrollBarNotifier, and OnSelectionChanged uses
        /// _selectedItemsList. The remaining actions and the callback are forwarded to the
        /// inherited Init overload.
        /// </summary>
        public void Init(FilePaneView filePaneView, Page page,
                         IWpfCallback callback, Action refreshContents,
                         Action deleteContents, Action<String[], string[]> filterDelete,
                         Action<WpfCloudFolder> addRecentFolder)
        {
            _callback = callback;
            _page = page;
            _addRecentFolder = addRecentFolder;
            this.Loaded += OnCloudPaneListBox_Loaded;
            Init(refreshContents, deleteContents, filterDelete, callback);
            _slidScrollBarNotifier = filePaneView;
            this.KeyDown += CloudPaneListView_KeyDown;
            this.KeyUp += CloudPaneListView_KeyUp;
            _shiftKeyPressed = false;
            _ctrlKeyPressed = false;
            _selectedItemsList = new List<WpfCloudEntry>();
        }

        /// <summary>
        /// Runs after the template is in the visual tree, so the context-menu scroll viewer inside
        /// it can be found. That viewer gets the page, the scroll-bar notifier and the page view
        /// model's context menu model. A new ListViewSelector is created every time Loaded fires.
        /// </summary>
        private void OnCloudPaneListBox_Loaded(object sender, EventArgs e)
        {
            FilePaneCloudContextMenuScrollViewer contextMenuScrollViewer = VisualTreeHelperUtils.FindVisualChild<FilePaneCloudContextMenuScrollViewer>(this as ListView);
            if (contextMenuScrollViewer != null)
            {
                contextMenuScrollViewer.Init(_page, _slidScrollBarNotifier);
                contextMenuScrollViewer.ContextMenuViewModel = (PageViewModel as IFilePaneCloudViewModel).ContextMenuViewModel;
            }
            _dragSelector = new ListViewSelector(this);
        }
        /// <summary>
        /// Resolves the first selected entry, treated as a link, to the cloud entry it points at.
        /// Each local picker type is tried in turn until one's service recognises the target shell
        /// item. If none does, the OneDrive local picker looks the target up by its file-system
        /// path. The result is an empty list when any selected entry is being renamed or when the
        /// target cannot be resolved.
        /// </summary>
        public DownloadList CreateDownloadListForSelectedLinkFile()
        {
            var entries = GetSelectedEntries();
            if (Array.Exists(entries, entry => ((WpfCloudEntry)entry).IsEditingNameMode))
                return new DownloadList(new DownloadItem[] { });
            var pickerEntry = ((WpfCloudEntry)entries[0]).Entry as IPickerFile;
            var targetShellItem = pickerEntry.TargetShellItem;
            Picker picker = null;
            ICloudEntry entry = null;
            foreach (var type in PickerTypeHelper.GetValues())
            {
                picker = PickerManager.Instance.GetLocalPicker(type);
                if (picker != null)
                {
                    entry = (picker.ServiceInternal as ILocalService).TryGetEntryByShellItem(targetShellItem);
                    if (entry != null)
                    {
                        break;
                    }
                }
            }
            if (entry == null)
            {
                // Fallback: the shell item is converted to a PIDL and then to a path, using a
                // 512-character buffer. A nonzero result means a path was obtained, and it is
                // looked up as a file or a folder depending on the target's kind.
                picker = PickerManager.Instance.GetLocalPicker(PickerType.OneDrive);
                if (picker != null)
                {
                    IntPtr pidl;
                    ShellAPI.NativeMethods.SHGetIDListFromObject(targetShellItem, out pidl);
                    StringBuilder filepath = new StringBuilder(512);
                    if (ShellAPI.NativeMethods.SHGetPathFromIDListW(pidl, filepath) != 0)
                    {
                        var path = filepath.ToString();
                        if (pickerEntry.TargetIsFileSystemFile)
                            entry = picker.ServiceInternal.GetFileById(path);
                        else if (pickerEntry.TargetIsFileSystemFolder)
                            entry = picker.ServiceInternal.GetFolderById(path);
                    }
                }
            }
            if (entry != null)
            {
                // Here picker is the one whose service resolved the entry. The data source path is
                // the directory that contains the link's target when OnCreateDownloadList returns
                // true, and empty otherwise.
                return new DownloadList(new DownloadItem(picker, entry, _callback.OnCreateDownloadList() ? System.IO.Path.GetDirectoryName(pickerEntry.TargetSystemPath) : String.Empty));
            }
            return new DownloadList(new DownloadItem[] { });
        }

        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            object[] selectedEntries = GetSelectedEntries();
            DownloadList downloadList = new DownloadList();
            return CreateDownloadList(selectedEntries, downloadList, sharedFileLoadRealFullPath);
        }

        public DownloadList CreateDownloadListForAllEntries()
        {
            // Copies every item in display order, whether or not it is selected.
            var entries = new object[this.Items.Count];
            this.Items.CopyTo(entries, 0);
            DownloadList downloadList = new DownloadList();
            return CreateDownloadList(entries, downloadList);
        }

        /// <summary>
        /// Builds one DownloadItem per entry, but only when no entry is being renamed and every
        /// entry has a loaded Entry. Otherwise the returned list stays empty. Items are appended to
        /// the supplied downloadList, which is also the return value.
        /// </summary>
        private DownloadList CreateDownloadList(object[] entries, DownloadList downloadList,
                                                bool sharedFileLoadRealFullPath = false)
        {
            string dataSourcePath = String.Empty;
            var rootfolder = this.DataContext as WpfCloudFolder;
            // The callback's result switches on the folder-relative data source paths computed
            // below.
            bool enableMutiPathSelect = _callback.OnCreateDownloadList();

            if (enableMutiPathSelect)
            {
                // Walks from the current folder up through its parents and puts each name in
                // front, stopping at the first folder with no Entry. For example, folder B inside
                // folder A gives "A\B\".
                var pickerFolder = rootfolder.PickerFolder;
                while (pickerFolder != null && pickerFolder.Entry != null)
                {
                    dataSourcePath = pickerFolder.Name + "\\" + dataSourcePath;
                    pickerFolder = pickerFolder.Parent;
                }
            }

            if (!Array.Exists(entries, entry => ((WpfCloudEntry)entry).IsEditingNameMode || ((WpfCloudEntry)entry).Entry == null))
            {
                // dataSourcePath is not reset for each item, so a value set for one entry carries
                // over to the entries after it.
                for (var i = 0; i < entries.Length; i++)
                {
                    var item = (WpfCloudEntry)entries[i];
                    string targetPath = item.Entry.GenerateReadblePath();
                    // For virtual pickers the readable path itself becomes the data source path.
                    // In a search folder the text up to and including the first separator is
                    // removed first: "Root\Docs\a.txt" becomes "Docs\a.txt". A path with no
                    // separator stays whole, because IndexOf returns -1 and the substring starts
                    // at 0.
                    if (item.Picker.Type == PickerType.Virtual)
                    {
                        if (rootfolder.IsSearchFolder)
                        {
                            int start = targetPath.IndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
                            targetPath = targetPath.Substring(start);
                        }
                        dataSourcePath = targetPath;
                    }

                    // Items shown under the shared-files folder are built by that folder. A null
                    // result means the owning cloud is no longer signed in: a warning names that
                    // cloud and the pane goes back to its root. The item is then left out.
                    if ((this.DataContext as WpfCloudFolder).Entry is VirtualSharedFilesFolder)
                    {
                        try
                        {
                            var downLoadItem = VirtualSharedFilesFolder.CreateDownloadItem(item.Entry, dataSourcePath,
                                                                              targetPath,
                                                                              sharedFileLoadRealFullPath);
                            if (downLoadItem == null)
                            {
                                var viewModel = PageViewModel as IFilePaneCloudViewModel;
                                if (viewModel != null)
                                {
                                    var cloudName = VirtualSharedFilesFolder.GetDownLoadItemCloudName(item.Entry);
                                    FlatMessageWindows.DisplayWarningMessage(viewModel.Owner,
                                                                             String.Format(Properties.Resources.WARNING_CLOUD_LOGED_OUT,
                                                                                           cloudName));
                                    viewModel.BackFilePaneRootViewAction();
                                }
                            }
                            else
                            {
                                downloadList.Add(downLoadItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure is reported as a not-found error for the entry's name.
                            // Unless the inner exception is a connection failure or a closed
                            // connection, sharing of that item is also stopped.
                            var viewModel = PageViewModel as IFilePaneCloudViewModel;
                            if (viewModel != null)
                            {
                                FlatMessageWindows.DipsplayExceptionMessage(viewModel.RootContext.Owner,
                                                                            new CloudFileNotFoundException(item.Entry.Entry.Name),
                                                                            false);
                                List<WpfCloudEntry> list = new List<WpfCloudEntry>();
                                list.Add(item);
                                if (!(ex.InnerException is CloudConnectFailureException) && !(ex.InnerException is CloudConnectionClosedException))
                                    viewModel.ContextMenuViewModel.StopShareExecuteAction(
                                        list);
                            }
                        }
                    }
                    else
                    {
                        // With folder-relative paths enabled, a search result that exists on disk
                        // gets a data source path built from its ancestors' names. Each name is
                        // followed by a separator, so ancestors A then B give "A\B\".
                        if (enableMutiPathSelect && rootfolder.IsSearchFolder)
                        {
                            if (System.IO.File.Exists(targetPath) || System.IO.Directory.Exists(targetPath))
                            {
                                StringBuilder sb = new StringBuilder();
                                for (var ancestor = item.Entry.Parent; ancestor != null; ancestor = ancestor.Parent)
                                {
                                    sb.Insert(0, System.IO.Path.DirectorySeparatorChar).Insert(0, ((IPickerEntry)ancestor).Name);
                                }
                                dataSourcePath = sb.ToString();
                            }
                        }

                        // Search results missing on disk use the nearest ancestor whose system
                        // path exists as a folder as their parent path; if there is none, the parent
                        // path stays empty.
                        if (rootfolder.IsSearchFolder && !System.IO.File.Exists(targetPath) && !System.IO.Directory.Exists(targetPath))
                        {
                            var parentPath = String.Empty;
                            for (var ancestor = item.Entry.Parent; ancestor != null; ancestor = ancestor.Parent)
                            {
                                if (System.IO.Directory.Exists(ancestor.SystemPath))
                                {
                                    parentPath = ancestor.SystemPath;
                                    break;
                                }
                            }
                            // The nearest existing ancestor folder takes the place of
                            // dataSourcePath as the item's parent path.
                            downloadList.Add(new DownloadItem(item.Picker, item.Entry.Entry, parentPath, targetPath));
                        }
                        else
                        {
                            DownloadItem dItem = new DownloadItem(item.Picker, item.Entry.Entry,
                                                                  dataSourcePath, targetPath);
                            downloadList.Add(dItem);
                        }
                    }
                }
            }
            return downloadList;
        }


        #region Override Property

        /// <summary>
        /// True when the list holds no items at all.
        /// </summary>
        public bool isEmptyFolder()
        {
            return !this.HasItems;
        }
        #endregion
        #region Event

        /// <summary>
        /// Ends rename mode on the last selected entry before the stylus press is processed, so an
        /// open name editor does not stay active under the new touch.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            var selectedEntrys = GetSelectedEntries();
            if (selectedEntrys != null && selectedEntrys.Length > 0)
            {
                var item = selectedEntrys[selectedEntrys.Length - 1] as WpfCloudEntry;
                if (item != null && item.IsEditingNameMode)
                {
                    item.IsEditingNameMode = false;
                }
            }
            base.OnStylusButtonDown(e);
        }

       
        /// <summary>
        /// Sorts stylus gestures into select, expand, scroll or drag. If _mp is null, the gesture
        /// goes to the base class unchanged. Offsets are start minus current position, so a finger
        /// moving left or up gives a positive value. For example, start (100,50) and current
        /// (40,60) give offsetX 60 and offsetY -10. That is a horizontal move, so the pane is
        /// expanded with true.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            var touchTargetItem = base.TouchItemRecord;
            // Without Ctrl, a tap replaces the selection with the touched item. With Ctrl it
            // toggles that item. Either way the item takes focus and the base class still sees the
            // gesture.
            if (e.SystemGesture == SystemGesture.Tap && touchTargetItem != null)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                {
                    this.UnselectAll();
                    touchTargetItem.IsSelected = true;
                }
                else
                {
                    touchTargetItem.IsSelected = !touchTargetItem.IsSelected;
                }
                touchTargetItem.Focus();
                base.OnStylusSystemGesture(e);
                return;
            }

            var touchCurrentPos = e.GetPosition(ScrollViewer);
            var offsetX = _touchStartPos.X - touchCurrentPos.X;
            var offsetY = _touchStartPos.Y - touchCurrentPos.Y;

            // A mostly horizontal flick enters expanding mode, so later horizontal drags keep
            // expanding. A flick with no movement at all is marked handled and clears _isHandled.
            if (e.SystemGesture == SystemGesture.Flick)
            {
                if (PageViewModel != null && Math.Abs(offsetX) > Math.Abs(offsetY))
                {
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(offsetX > 0);
                    e.Handled = true;
                    return;
                }
                else if (Math.Abs(offsetX) == 0 && Math.Abs(offsetY) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }
            // A mostly vertical drag over an item, while the vertical scroll bar is shown, becomes
            // scrolling. The stylus is captured to the touched element, panning feedback starts on
            // the window handle, and the move goes to _mp. Any exception from _mp is ignored.
            if (e.SystemGesture == SystemGesture.Drag
                && Math.Abs(offsetY) > Math.Abs(offsetX)
                && ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                && touchTargetItem != null)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);
                _scrollingMode = true;
                NativeMethods.BeginPanningFeedback(
                    ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).Handle);
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
                }
                catch (Exception)
                {
                } // As here we dont use gestures,there's no need to check validity of operation.

                e.Handled = true;
                return;
            }

            else if (e.SystemGesture == SystemGesture.Drag)
            {
                if (Math.Abs(offsetY) == 0 && Math.Abs(offsetX) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
                // Horizontal drags keep expanding only once a flick has set expanding mode.
                if (PageViewModel != null && _expandingMode && Math.Abs(offsetX) > Math.Abs(offsetY))
                {
                    PageViewModel.ExpandFilePaneExecuteAction(offsetX > 0);
                    e.Handled = true;
                    return;
                }

                if (touchTargetItem == null) return;

                // Dragging an item that is not selected replaces the selection with it, so the
                // drag carries that item rather than the previous selection.
                if (!touchTargetItem.IsSelected)
                {
                    this.UnselectAll();
                    touchTargetItem.IsSelected = true;
                }
                DoDragDrop();
                e.Handled = true;
            }
            else
            {
                base.OnStylusSystemGesture(e);
            }
        }

        #endregion

        /// <summary>
        /// The view model comes from the page's DataContext. It is null if that DataContext is not
        /// a FilePaneViewModelBase.
        /// </summary>
        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                return _page.DataContext as FilePaneViewModelBase;
            }
        }

        /// <summary>
        /// After the drag-and-drop finishes, the folder shown in this list is passed to the
        /// recent-folder action.
        /// </summary>
        protected override void DoDragDrop()
        {
            DoDragDropInternal();
            AddCurrentFolderToRecent();
        }

        /// <summary>
        /// Same scrolling start as the vertical-drag branch of OnStylusSystemGesture: capture the
        /// stylus, enter scrolling mode, start panning feedback and forward the move to _mp.
        /// </summary>
        protected override void DoScroll(Point touchCurrentPos, StylusEventArgs e)
        {
            e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);
            _scrollingMode = true;
            NativeMethods.BeginPanningFeedback(
                ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).Handle);
            try
            {
                _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
            }
            catch (Exception)
            {
            } // As here we dont use gestures,there's no need to check validity of operation.
        }
        /// <summary>
        /// When NeedFireSelectedChangedEvent is false, the base handler and preview updates are
        /// skipped, but _selectedItemsList is still kept in step. While the base handler runs,
        /// SelectionMode is set to Single for one selected item and Multiple otherwise, then
        /// restored to its earlier value. The three panel refreshes at the end run on every change.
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
                _selectedItemsList.Clear();
            }
            else
            {
                SyncSelectedItem(e);

                if (NeedFireSelectedChangedEvent)
                {
                    var selectionMode = this.SelectionMode;

                    if (this.SelectedItems.Count == 1)
                    {
                        this.SelectionMode = SelectionMode.Single;
                    }
                    else
                    {
                        this.SelectionMode = SelectionMode.Multiple;
                    }

                    base.OnSelectionChanged(e);

                    SetPreViewItem(e);

                    this.SelectionMode = selectionMode;
                }
            }

            ((FilePaneViewModelBase)PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetManageFilePanel();
            ((FilePaneViewModelBase)PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetManageFilesOptions();
            ((FilePaneViewModelBase)PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetShareFilePanel();
        }

        /// <summary>
        /// set preview item when the shift key is not pressed and the item
        /// bring preview is not null
        /// </summary>
        /// <param name="e">
        /// The description of the event
        /// </param>
        private void SetPreViewItem(SelectionChangedEventArgs e)
        {
            // With the callback's approval, a single added item becomes the preview. When Ctrl
            // deselects items and Shift is up, the preview moves to whichever of the first two
            // selected items comes first in display order. Any other change goes to the multi-item
            // rule. Without approval the preview is cleared.
            if (_callback.ValidateQuavoTorVersionForPreview())
            {
                if (e.AddedItems.Count == 1)
                {
                    PreviewItem = e.AddedItems[0] as WpfCloudEntry;
                }
                else if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 0 && _ctrlKeyPressed && !_shiftKeyPressed)
                {
                    foreach (var item in Items)
                    {
                        if ((SelectedItems.Count > 0 && SelectedItems[0] == item)
                            || (SelectedItems.Count > 1 && SelectedItems[1] == item))
                        {
                            PreviewItem = item as WpfCloudEntry;
                            break;
                        }
                    }
                }
                else
                {
                    SetPreViewItemWhenMultiItemsAdded(e);
                }
            }
            else
            {
                PreviewItem = null;
            }
        }

        /// <summary>
        /// UpdateLayout after ScrollIntoView applies the scroll immediately, rather than on the
        /// next layout pass.
        /// </summary>
        public void MakePreviewItemVisible()
        {
            if (PreviewItem != null)
            {
                ScrollIntoView(PreviewItem);
                UpdateLayout();
            }
        }

        /// <summary>
        /// An existing preview is kept while an entry with the same ID is still selected. Otherwise
        /// it moves to the most recently added selected entry. With no preview yet, the ListView's
        /// SelectedItem is used.
        /// </summary>
        private void SetPreViewItemWhenMultiItemsAdded(SelectionChangedEventArgs e)
        {
            if (PreviewItem != null)
            {
                if (!_selectedItemsList.Exists(entry => entry.ID == PreviewItem.ID))
                {
                    PreviewItem = _selectedItemsList[_selectedItemsList.Count - 1];
                }
            }
            else
            {
                PreviewItem = SelectedItem as WpfCloudEntry;
            }
        }

        /// <summary>
        /// Synchronizing the selected items between _selectedItemsList and ListView
        /// </summary>
        /// <param name="e">
        /// The description of the event
        /// </param>
        private void SyncSelectedItem(SelectionChangedEventArgs e)
        {
            // Items are added in the order given by the event, and each removal takes out the
            // first matching entry.
            for (int index = 0; index < e.AddedItems.Count; index++)
            {
                _selectedItemsList.Add(e.AddedItems[index] as WpfCloudEntry);
            }

            if (e.RemovedItems.Count > 0)
            {
                for (int index = 0; index < e.RemovedItems.Count; index++)
                {
                    _selectedItemsList.Remove(e.RemovedItems[index] as WpfCloudEntry);
                }
            }
        }

        /// <summary>
        /// Records Shift and Ctrl only from key events that reach this list. The flags are read by
        /// SetPreViewItem.
        /// </summary>
        private void CloudPaneListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _shiftKeyPressed = true;
            }

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                _ctrlKeyPressed = true;
            }
        }
        private void CloudPaneListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _shiftKeyPressed = false;
            }

            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                _ctrlKeyPressed = false;
            }
        }
        public void AddCurrentFolderToRecent()
        {
            if (_addRecentFolder != null)
            {
                _addRecentFolder(this.DataContext as WpfCloudFolder);
            }
        }
    }
}
