/*
 * Shows one cloud or local folder's contents as a WPF list. It turns the selected entries, or all
 * of them, into DownloadList objects, keeps a preview item in step with the selection, and handles
 * pen and touch gestures for selection, pane expansion, scrolling and drag-and-drop. Init must run
 * before the view is used: it stores the callback, page and recent-folder action, hooks the Loaded
 * and key handlers, and creates the selection mirror list. On Loaded, the context-menu scroll
 * viewer found in the visual tree is wired to the page's context menu view model and the drag
 * selector is created. Each selection change updates _selectedItemsList, which the preview logic
 * reads, and each fired change refreshes the list view model's manage and share panels.
 */
using CloudStoragePicker;
using CloudStorageService;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Diagnostics;
using System.ComponentModel;

using CloudStoragePickerPaneUI.WPFUI.View.FilePane;
using VisualTreeHelperUtils = CloudStoragePicker.VisualTreeHelperUtils;
using PickerEntry = CloudStoragePicker.PickerEntry;
using FilePaneViewModelBase = CloudStoragePickerPaneUI.FilePanePageViewModelCore<CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane.FilePaneViewModel, CloudStoragePickerPaneUI.WPFUI.Model.WpfFileRootContext>;

namespace CloudStoragePickerPaneUI.WPFUI
{
    public class CloudPaneListView : FilePaneListView
    {
        /// <summary>
        /// Registered without metadata, so PreviewItem defaults to null until the selection logic
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty PreviewItemProperty =
                DependencyProperty.Register("PreviewItem", typeof(WpfCloudEntry), typeof(CloudPaneListView));

        /// <summary>
        /// The default width is 1.0 device-independent unit; the LengthConverter on the CLR wrapper
        /// lets XAML give the width with units.
        /// </summary>
        public static readonly DependencyProperty SizeColumnWidthProperty =
                DependencyProperty.Register("SizeColumnWidth",
                                            typeof(double),
                                            typeof(CloudPaneListView),
                                            new FrameworkPropertyMetadata(Convert.ToDouble(1)));

        /// <summary>
        /// Called with the current DataContext folder after a drag-and-drop; when it is null,
        /// AddCurrentFolderToRecent does nothing.
        /// </summary>
        private Action<WpfCloudFolder> _addRecentFolder;
        /// <summary>
        /// Stays null until the Loaded handler runs, so DragSelector returns null before the view
        /// is first loaded.
        /// </summary>
        private ListViewSelector _dragSelector = null;
        private bool _isDoubleClick;
        private Page _page;
        /// <summary>
        /// The FilePaneView passed to Init, handed on to the scroll viewer's Init both on Loaded
        /// and in ReinitScrollViewer.
        /// </summary>
        private ISlideScrollBarNotifier _slidScrollBarNotifier;
        /// <summary>
        /// Set by KeyDown and cleared by KeyUp raised on this control; SetPreViewItem reads both
        /// flags to tell a Ctrl deselection apart from a Shift range change.
        /// </summary>
        private bool _shiftKeyPressed;
        private bool _ctrlKeyPressed;

        /// <summary>
        /// Mirrors the current selection in the order items were added, maintained by
        /// SyncSelectedItem; its last element is the fallback preview when several items change at
        /// once.
        /// </summary>
        private List<WpfCloudEntry> _selectedItemsList;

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

        /// <summary>
        /// Returns the base-class _callback field that Init assigns.
        /// </summary>
        public IWpfCallback CallBack
        {
            get { return _callback; }
        }

        protected ListViewSelector DragSelector
        {
            get { return _dragSelector; }
        }

        /// <summary>
        /// Must run once before the view is shown, because the Loaded handler and PageViewModel
        /// depend on _page and the selection handlers depend on _selectedItemsList. Calling it a
        /// second time subscribes the Loaded, KeyDown and KeyUp handlers again.
        /// </summary>
        public void Init(FilePaneView filePaneView,
                              Page page,
                              IWpfCallback callback,
                              Action refreshContents,
                              Action deleteContents,
                              Action<string[], string[]> filterDelete,
                              Action<WpfCloudFolder> addRecentFolder)
        {
            _callback = callback;
            _page = page;
            _addRecentFolder = addRecentFolder;
            Loaded += OnCloudPaneListBox_Loaded;
            // Passes the remaining actions and the callback to the base-class Init overload;
            // _callback is already assigned above.
            Init(refreshContents, deleteContents, filterDelete, callback);
            _slidScrollBarNotifier = filePaneView;
            this.KeyDown += new KeyEventHandler(CloudPaneListView_KeyDown);
            this.KeyUp += new KeyEventHandler(CloudPaneListView_KeyUp);
            _shiftKeyPressed = false;
            _ctrlKeyPressed = false;
            _selectedItemsList = new List<WpfCloudEntry>();
        }

        /// <summary>
        /// Repeats the wiring done on Loaded, but replaces the context-menu view model only when
        /// the scroll viewer's Init returns true. Does nothing while no
        /// FilePaneCloudContextMenuScrollViewer is in the visual tree.
        /// </summary>
        public void ReinitScrollViewer()
        {
            FilePaneCloudContextMenuScrollViewer fileScrollViewer =
                  VisualTreeHelperUtils.FindVisualChild<FilePaneCloudContextMenuScrollViewer>(this);
            if (fileScrollViewer != null && fileScrollViewer.Init(_page, _slidScrollBarNotifier))
            {
                // Requires the page's view model to implement IFilePaneCloudViewModel.
                fileScrollViewer.ContextMenuViewModel =
                  ((PageViewModel as IFilePaneCloudViewModel).ContextMenuViewModel);
            }
        }


        /// <summary>
        /// Unlike ReinitScrollViewer, assigns the context-menu view model whatever Init returns.
        /// The drag selector is created even when no scroll viewer is found.
        /// </summary>
        private void OnCloudPaneListBox_Loaded(object sender, EventArgs e)
        {
            FilePaneCloudContextMenuScrollViewer fileScrollViewer =
                VisualTreeHelperUtils.FindVisualChild<FilePaneCloudContextMenuScrollViewer>(this);
            if (fileScrollViewer != null)
            {
                fileScrollViewer.Init(_page, _slidScrollBarNotifier);
                fileScrollViewer.ContextMenuViewModel =
                  ((PageViewModel as IFilePaneCloudViewModel).ContextMenuViewModel);
            }

            _dragSelector = new ListViewSelector(this);
        }

        /// <summary>
        /// Read from the page's DataContext rather than this control's, because this list's own
        /// DataContext is the folder being shown, a WpfCloudFolder.
        /// </summary>
        protected override FilePaneViewModelBase PageViewModel
        {
            get { return _page.DataContext as FilePaneViewModelBase; }
        }


        /// <summary>
        /// Resolves the target of the first selected entry, treated as a link file, to a picker
        /// entry and returns a one-item list. Returns an empty list when any selected entry is
        /// being renamed or the target cannot be resolved. Expects at least one selected entry
        /// whose Entry is an IPickerFile.
        /// </summary>
        public DownloadList CreateDownloadListForSelectedLinkFile()
        {
            object[] entries = this.GetSelectedEntries();
            if (!Array.Exists(entries, delegate(object entry)
            {
                return (entry as WpfCloudEntry).IsEditingNameMode == true;
            }))
            {
                IPickerFile file = (entries[0] as WpfCloudEntry).Entry as IPickerFile;

                ShellAPI.IShellItem item = file.TargetShellItem;

                Picker picker = null;
                ICloudEntry targetPickerEntry = null;
                // Asks each picker type's local picker in turn to map the shell item; the first
                // non-null match ends the loop, and picker keeps the picker that found it.
                foreach (PickerType pickerType in PickerTypeHelper.GetValues())
                {
                    picker = PickerManager.Instance.GetLocalPicker(pickerType);
                    if (picker != null)
                    {
                        targetPickerEntry = ((ILocalService)picker.ServiceInternal).TryGetEntryByShellItem(item);
                        if (targetPickerEntry != null)
                        {
                            break;
                        }
                    }
                }
                // Fallback: converts the shell item to a file system path through its ID list and
                // looks it up by id in the Local picker, as a file or a folder depending on the
                // link target's kind. A zero result from SHGetPathFromIDListW means there is no
                // path, so the entry stays null.
                if (targetPickerEntry == null)
                {
                    picker = PickerManager.Instance.GetLocalPicker(PickerType.Local);
                    if (picker != null)
                    {
                        StringBuilder systemPath = new StringBuilder(512);
                        IntPtr pidl;
                        ShellAPI.NativeMethods.SHGetIDListFromObject(item, out pidl);
                        if (ShellAPI.NativeMethods.SHGetPathFromIDListW(pidl, systemPath) != (uint)0)
                        {
                            string path = systemPath.ToString();
                            if (file.TargetIsFileSystemFile)
                            {
                                targetPickerEntry = picker.ServiceInternal.GetFileById(path);
                            }
                            else if (file.TargetIsFileSystemFolder)
                            {
                                targetPickerEntry = picker.ServiceInternal.GetFolderById(path);
                            }
                        }
                    }
                }

                if (targetPickerEntry != null)
                {
                    // When OnCreateDownloadList returns true, the destination is the directory
                    // holding the link target, e.g. "C:\a\b.txt" gives "C:\a"; otherwise it is an
                    // empty string.
                    return new DownloadList(new DownloadItem[]{new DownloadItem(
                            picker, targetPickerEntry,_callback.OnCreateDownloadList() ? Path.GetDirectoryName(file.TargetSystemPath) : string.Empty)});
                }
            }
            return new DownloadList(new DownloadItem[0]);
        }

        /// <summary>
        /// Forwards the selection to CreateDownloadList with a fresh list.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            object[] entries = this.GetSelectedEntries();
            DownloadList downloadList = new DownloadList();
            return CreateDownloadList(entries, downloadList, sharedFileLoadRealFullPath);
        }

        /// <summary>
        /// Copies every item, selected or not, into an array; sharedFileLoadRealFullPath stays
        /// false.
        /// </summary>
        public DownloadList CreateDownloadListForAllEntries()
        {
            object[] entries = new object[this.Items.Count];
            this.Items.CopyTo(entries, 0);
            DownloadList downloadList = new DownloadList();
            return CreateDownloadList(entries, downloadList);
        }

        /// <summary>
        /// Adds one DownloadItem per entry to downloadList and returns that same list; if any entry
        /// has a null Entry, nothing is added. In a shared-files folder, items come from
        /// VirtualSharedFilesFolder.CreateDownloadItem, with a warning and a view reset on failure.
        /// In other folders, items are built from the entry's readable path plus a relative or
        /// partner folder path.
        /// </summary>
        private DownloadList CreateDownloadList(object[] entries, DownloadList downloadList, bool sharedFileLoadRealFullPath = false)
        {
            // Relative destination path; it stays empty unless retainRelPath is on or a cloud
            // entry overwrites it below.
            string entryPath = string.Empty;

            WpfCloudFolder folder = this.DataContext as WpfCloudFolder;

            bool retainRelPath = _callback.OnCreateDownloadList();

            // Walks up from the shown folder, prepending each name followed by a backslash, and
            // stops at the first folder whose Entry is null. Example: Work inside Docs, whose
            // parent has no Entry, gives "Work\" and then "Docs\Work\".
            if (retainRelPath)
            {
                IPickerFolder cloudFolder = folder.PickerFolder;
                while (cloudFolder != null && cloudFolder.Entry != null)
                {
                    entryPath = cloudFolder.Name + "\\" + entryPath;
                    cloudFolder = cloudFolder.Parent;
                }
            }
            if (!Array.Exists(entries, delegate(object entry)
            {
                return (entry as WpfCloudEntry).Entry == null;
            }))
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    WpfCloudEntry selectedItem = entries[i] as WpfCloudEntry;
                    string entryDownloadPath = selectedItem.Entry.GenerateReadblePath();

                    // For cloud entries, entryPath is replaced by the entry's own readable path.
                    // In a search folder the first path segment is dropped: "Drive\Docs\a.txt"
                    // becomes "Docs\a.txt". With no separator, IndexOf returns -1, the index
                    // becomes 0 and the path is kept whole.
                    if (selectedItem.Picker.Type == PickerType.Cloud)
                    {
                        if (folder.IsSearchFolder == true)
                        {
                            int index = entryDownloadPath.IndexOf(Path.DirectorySeparatorChar) + 1;
                            entryDownloadPath = entryDownloadPath.Substring(index);
                        }
                        entryPath = entryDownloadPath;
                    }

                    // In the shared-files view, a null item from CreateDownloadItem is treated as
                    // the owning cloud being signed out. A warning names that cloud, the pane
                    // returns to its root view, and the entry is skipped.
                    if ((this.DataContext as WpfCloudFolder).Entry is PickerEntry.VirtualSharedFilesFolder)
                    {
                        try
                        {
                            DownloadItem downloadItem = PickerEntry.VirtualSharedFilesFolder.CreateDownloadItem(selectedItem.Entry, entryPath, entryDownloadPath, sharedFileLoadRealFullPath);
                            if (downloadItem == null)
                            {
                                IFilePaneCloudViewModel cloudViewModel = PageViewModel as IFilePaneCloudViewModel;
                                if (cloudViewModel != null)
                                {
                                    string cloudName = PickerEntry.VirtualSharedFilesFolder.GetDownLoadItemCloudName(selectedItem.Entry);
                                    FlatMessageWindows.DisplayWarningMessage(cloudViewModel.Owner, string.Format(Properties.Resources.WARNING_CLOUD_LOGED_OUT, cloudName));
                                    cloudViewModel.BackFilePaneRootViewAction();
                                }
                            }
                            else
                            {
                                downloadList.Add(downloadItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception shows a not-found message for the entry and skips it.
                            // Unless the inner exception is a connect failure or a closed
                            // connection, sharing of that entry is also stopped through the
                            // context menu view model.
                            IFilePaneCloudViewModel cloudViewModel = PageViewModel as IFilePaneCloudViewModel;
                            if (cloudViewModel != null)
                            {
                                FlatMessageWindows.DipsplayExceptionMessage(cloudViewModel.RootContext.Owner, new CloudFileNotFoundException(selectedItem.Entry.Entry.Name), false, false);
                                List<WpfCloudEntry> stopShareEntries = new List<WpfCloudEntry>();
                                stopShareEntries.Add(selectedItem);
                                if (!(ex.InnerException is CloudConnectFailureException) && !(ex.InnerException is CloudConnectionClosedException))
                                {
                                    cloudViewModel.ContextMenuViewModel.StopShareExecuteAction(stopShareEntries);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a search hit that exists on disk while relative paths are kept,
                        // entryPath becomes the chain of parent folder names, each followed by a
                        // separator. Example: parent Docs under Root gives "Docs\" and then
                        // "Root\Docs\".
                        if (retainRelPath && folder.IsSearchFolder == true)
                        {
                            if (File.Exists(entryDownloadPath) || Directory.Exists(entryDownloadPath))
                            {
                                StringBuilder systemPath = new StringBuilder();
                                for (IPickerFolder pickerFolder = selectedItem.Entry.Parent; pickerFolder != null; pickerFolder = pickerFolder.Parent)
                                {
                                    systemPath.Insert(0, Path.DirectorySeparatorChar).Insert(0, pickerFolder.Name);
                                }
                                entryPath = systemPath.ToString();
                            }
                        }

                        // For a search hit not on disk, the nearest ancestor whose SystemPath
                        // exists as a directory is passed as the partner folder, or an empty string
                        // if none does.
                        if (folder.IsSearchFolder == true && !File.Exists(entryDownloadPath) && !Directory.Exists(entryDownloadPath))
                        {
                            string localParterFolder = string.Empty;

                            for (IPickerFolder pickerFolder = selectedItem.Entry.Parent; pickerFolder != null; pickerFolder = pickerFolder.Parent)
                            {
                                if (!Directory.Exists(pickerFolder.SystemPath))
                                {
                                    continue;
                                }
                                localParterFolder = pickerFolder.SystemPath;
                                break;
                            }

                            downloadList.Add(new DownloadItem(selectedItem.Picker, selectedItem.Entry.Entry, localParterFolder, entryDownloadPath, false));
                        }
                        else
                        {
                            // Entries outside search folders, and search hits present on disk, use
                            // entryPath as the relative destination.
                            DownloadItem downloadItem = new DownloadItem(selectedItem.Picker, selectedItem.Entry.Entry, entryPath, entryDownloadPath, false);
                            downloadList.Add(downloadItem);
                        }
                    }
                }
            }
            return downloadList;
        }


        /// <summary>
        /// True when the list currently shows no items.
        /// </summary>
        public bool isEmptyFolder()
        {
            return !HasItems;
        }

        /// <summary>
        /// Ends name editing on the last selected entry when a pen button goes down, before the
        /// base class handles the event.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] entries = this.GetSelectedEntries();
            if (entries != null && entries.Length != 0)
            {
                WpfCloudEntry selectedItem = entries[entries.Length - 1] as WpfCloudEntry;
                if (selectedItem != null && selectedItem.IsEditingNameMode)
                {
                    selectedItem.IsEditingNameMode = false;
                }
            }
            base.OnStylusButtonDown(e);
        }

        /// <summary>
        /// Dispatches pen and touch gestures. A tap selects the touched item. A mostly horizontal
        /// flick, or a horizontal drag in expanding mode, expands or collapses the pane. A mostly
        /// vertical drag on an item scrolls when the vertical scroll bar is visible, and any other
        /// drag selects the touched item and starts drag-and-drop. The deltas are start minus
        /// current position, so diffX &gt; 0 means the stylus moved left.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            // Without _mp, every gesture goes to the base class.
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            // When this is null, a tap skips the tap branch and reaches the base class through the
            // final else.
            FilePaneListViewItem listViewOriginalItem = TouchItemRecord as FilePaneListViewItem;
            if (e.SystemGesture == SystemGesture.Tap && listViewOriginalItem != null)
            {
                // Without Ctrl, a tap replaces the selection; with Ctrl, it toggles the touched
                // item.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                {
                    this.UnselectAll();
                    listViewOriginalItem.IsSelected = true;
                }
                else
                {
                    listViewOriginalItem.IsSelected = !listViewOriginalItem.IsSelected;
                }

                listViewOriginalItem.Focus();
                base.OnStylusSystemGesture(e);
                return;
            }

            Point currentPos = e.GetPosition(ScrollViewer);
            double diffX = _touchStartPos.X - currentPos.X;
            double diffY = _touchStartPos.Y - currentPos.Y;
            if (e.SystemGesture == SystemGesture.Flick)
            {
                // Sets _expandingMode so that later horizontal drags keep expanding. Example:
                // start (200,100), now (120,110) gives diffX 80 and diffY -10, so
                // ExpandFilePaneExecuteAction(true) is called.
                if (PageViewModel != null && Math.Abs(diffX) > Math.Abs(diffY))
                {
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(diffX > 0 ? true : false);
                    e.Handled = true;
                    return;
                }
                else if (Math.Abs(diffX) == 0 && Math.Abs(diffY) == 0)
                {
                    // A flick with no movement is consumed here and clears the base-class
                    // _isHandled flag.
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }

            // Captures the stylus to the touched element so that later input goes to it, begins
            // panning feedback on the hosting window, and passes the point to _mp.ProcessMove;
            // exceptions from that call are only written to debug output.
            if (e.SystemGesture == SystemGesture.Drag &&
                Math.Abs(diffY) > Math.Abs(diffX) &&
                ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible &&
                listViewOriginalItem != null)
            {
                //do scroll
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);

                _scrollingMode = true;
                NativeMethods.BeginPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle);

                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)currentPos.X, (float)currentPos.Y);
                }
                catch (Exception exp)
                {
                    Debug.WriteLine("Error occur:" + exp.ToString());
                }
                e.Handled = true;
            }
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                if (Math.Abs(diffY) == 0 && Math.Abs(diffX) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }

                // A horizontal drag after a horizontal flick keeps expanding the pane instead of
                // starting a drag.
                if (PageViewModel != null && _expandingMode && Math.Abs(diffX) > Math.Abs(diffY))
                {
                    PageViewModel.ExpandFilePaneExecuteAction(diffX > 0 ? true : false);
                    e.Handled = true;
                    return;
                }

                if (listViewOriginalItem == null)
                {
                    return;
                }
                // Dragging an unselected item makes it the only selection, so the drag carries
                // just that item.
                if (listViewOriginalItem.IsSelected != true)
                {
                    this.UnselectAll();
                    listViewOriginalItem.IsSelected = true;
                }
                DoDragDrop();

                e.Handled = true;
            }
            else
            {
                base.OnStylusSystemGesture(e);
            }
        }

        /// <summary>
        /// Runs the base drag-and-drop and then records the shown folder through
        /// AddCurrentFolderToRecent; RootPaneListView calls DoDragDropInternal directly and records
        /// nothing.
        /// </summary>
        protected override void DoDragDrop()
        {
            DoDragDropInternal();
            AddCurrentFolderToRecent();
        }

        /// <summary>
        /// Performs the same capture, panning feedback and ProcessMove sequence as the
        /// vertical-drag branch of OnStylusSystemGesture, for the position given by the caller.
        /// </summary>
        protected override void DoScroll(Point touchCurrentPos, StylusEventArgs e)
        {
            e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);

            _scrollingMode = true;
            NativeMethods.BeginPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle);

            try
            {
                _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
            }
            catch (Exception exp)
            {
                Debug.WriteLine("Error occur:" + exp.ToString());
            }
        }

        /// <summary>
        /// The base SelectionChanged and the preview update run only when
        /// NeedFireSelectedChangedEvent is true, but _selectedItemsList is kept in sync regardless.
        /// Around the base call, SelectionMode is set temporarily to Single for one selected item
        /// or Multiple for several, then restored.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (this.SelectedItems.Count == 0)
            {
                if (NeedFireSelectedChangedEvent == true)
                {
                    base.OnSelectionChanged(e);
                    PreviewItem = null;
                }
                this._selectedItemsList.Clear();
            }
            else
            {
                SyncSelectedItem(e);

                if (NeedFireSelectedChangedEvent == true)
                {
                    SelectionMode selectionModeBackup = this.SelectionMode;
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
                    this.SelectionMode = selectionModeBackup;
                }
            }
            // Refreshes the manage-file, manage-options and share panels after each fired change,
            // including when the selection has become empty.
            if(NeedFireSelectedChangedEvent == true)
            {
                (PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetManageFilePanel();
                (PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetManageFilesOptions();
                (PageViewModel as IFilePaneCloudViewModel).ListViewModel.SetShareFilePanel();
            }
        }
        /// <summary>
        /// Chooses the preview only when ValidateQuavoTorVersionForPreview passes, and otherwise
        /// clears it. A single added item becomes the preview. A pure removal with Ctrl held and
        /// Shift not held previews whichever of the first two selected items comes first in Items
        /// order. Every other change goes to SetPreViewItemWhenMultiItemsAdded.
        /// </summary>
        private void SetPreViewItem(SelectionChangedEventArgs e)
        {
            if (_callback.ValidateQuavoTorVersionForPreview())
            {
                if (e.AddedItems.Count == 1)
                {
                    PreviewItem = e.AddedItems[0] as WpfCloudEntry;
                }
                else if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 0 && _ctrlKeyPressed && !_shiftKeyPressed)
                {
                    foreach (Object item in this.Items)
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
                    SetPreViewItemWhenMultiItemsAdded(e);
                }
            }
            else
            {
                PreviewItem = null;
            }
        }

        /// <summary>
        /// Scrolls the preview into view, then forces a synchronous layout pass.
        /// </summary>
        public void MakePreviewItemVisible()
        {
            if (PreviewItem != null)
            {
                ScrollIntoView(PreviewItem);
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Keeps the current preview while it is still in _selectedItemsList, matched by ID;
        /// otherwise previews the most recently added selected item. With no preview yet, it uses
        /// SelectedItem, the first selected item.
        /// </summary>
        private void SetPreViewItemWhenMultiItemsAdded(SelectionChangedEventArgs e)
        {
            if (PreviewItem != null)
            {
                WpfCloudEntry preview = _selectedItemsList.Find(entry => entry.ID == PreviewItem.ID);
                if (preview == null)
                {
                    PreviewItem = _selectedItemsList[_selectedItemsList.Count - 1];
                }
            }
            else
            {
                PreviewItem = this.SelectedItem as WpfCloudEntry;
            }
        }

        /// <summary>
        /// Appends added items and removes removed ones, so the list keeps selection order; Remove
        /// drops only the first matching occurrence.
        /// </summary>
        private void SyncSelectedItem(SelectionChangedEventArgs e)
        {
            for (int i = 0; i < e.AddedItems.Count; i++)
            {
                _selectedItemsList.Add(e.AddedItems[i] as WpfCloudEntry);
            }

            if (e.RemovedItems.Count > 0)
            {
                for (int i = 0; i < e.RemovedItems.Count; i++)
                {
                    _selectedItemsList.Remove(e.RemovedItems[i] as WpfCloudEntry);
                }
            }
        }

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
                // Passes the current DataContext as a WpfCloudFolder, which is null when the
                // DataContext is not a folder.
                _addRecentFolder(this.DataContext as WpfCloudFolder);
            }
        }
    }
}
