/*
 * Shows a cloud folder's contents in the picker pane and turns selected entries, all entries or a
 * link's target into DownloadList objects. It keeps a preview item in step with selection changes,
 * and it turns stylus taps, flicks and drags into selection, pane expansion, scrolling or
 * drag-and-drop. Init must run before the control loads, because the Loaded handler, selection
 * handling and download building all read the callback, page and selection list that it stores. A
 * root-pin variant returns empty download lists and finds its scroll viewer among its ancestors. A
 * custom item class starts mouse drags and delays the choice of single selection when an
 * already-selected item is pressed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

using CloudStoragePicker;
using CloudStorageService;

using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI
{
    public class CloudPaneListView : FilePaneListView
    {
        /// <summary>
        /// Holds the entry picked for preview. OnSelectionChanged and SetPreViewItem write it, and
        /// MakePreviewItemVisible scrolls to it.
        /// </summary>
        public static readonly System.Windows.DependencyProperty PreviewItemProperty =
            System.Windows.DependencyProperty.Register("PreviewItem",
                                                        typeof(WpfCloudEntry),
                                                        typeof(CloudPaneListView));

        /// <summary>
        /// The default width is 1.0 device-independent unit.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SizeColumnWidthProperty =
            System.Windows.DependencyProperty.Register("SizeColumnWidth",
                                                        typeof(double),
                                                        typeof(System.Windows.Controls.ListView),
                                                        new System.Windows.FrameworkPropertyMetadata(System.Convert.ToDouble(1)));

        /// <summary>
        /// Supplies OnCreateDownloadList, which decides whether download items get a temp subfolder
        /// path, and ValidateQuavoTorVersionForPreview, which decides whether any preview item is
        /// set.
        /// </summary>
        private IWpfCallback _callback;

        private Action<WpfCloudFolder> _addRecentFolder;
        private ListViewSelector _dragSelector;
        bool _isDoubleClick;
        Page _page;
        private ISlideScrollBarNotifier _slidScrollBarNotifier;
        bool _shiftKeyPressed;
        bool _ctrlKeyPressed;
        /// <summary>
        /// Lists selected entries in the order selection events added them, so the last element is
        /// the most recently added entry that is still selected. It is emptied whenever the
        /// selection becomes empty.
        /// </summary>
        List<WpfCloudEntry> _selectedItemsList;

        /// <summary>
        /// Needed By FlatSavePickerWindow.DoubleClicked
        /// </summary>
        /// <value>The IsDoubleClick value.</value>
        public bool IsDoubleClick
        {
            set { _isDoubleClick = value; }
            get { return _isDoubleClick; }
        }

        public WpfCloudEntry PreviewItem
        {
            get { return (WpfCloudEntry)GetValue(PreviewItemProperty); }
            set
            {
                SetValue(PreviewItemProperty, value);
            }
        }

        [System.ComponentModel.TypeConverterAttribute(typeof(System.Windows.LengthConverter))]
        public double SizeColumnWidth
        {
            get
            {
                return (double)GetValue(SizeColumnWidthProperty);
            }
            set
            {
                SetValue(SizeColumnWidthProperty, value);
            }
        }

        public IWpfCallback CallBack
        {
            get
            {
                return _callback;
            }
        }

        /// <summary>
        /// Stores the callback, page and recent-folder action, passes the refresh, delete and
        /// filter actions to the base Init, and subscribes the Loaded, KeyDown and KeyUp handlers.
        /// Each call subscribes these handlers again, so it is meant to be called once per control.
        /// </summary>
        public void Init(CloudStoragePicker.V240.WPFUI.View.FilePane.FilePaneView filePaneView, Page page, IWpfCallback callback, Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete, Action<WpfCloudFolder> addRecentFolder)
        {
            _callback = callback;
            _page = page;
            _addRecentFolder = addRecentFolder;
            this.Loaded += new System.Windows.RoutedEventHandler(OnCloudPaneListBox_Loaded);
            Init(refreshContents, deleteContents, filterDelete);
            _slidScrollBarNotifier = filePaneView;
            this.KeyDown += new System.Windows.Input.KeyEventHandler(CloudPaneListView_KeyDown);
            this.KeyUp += new System.Windows.Input.KeyEventHandler(CloudPaneListView_KeyUp);
            _shiftKeyPressed = false;
            _ctrlKeyPressed = false;
            _selectedItemsList = new List<WpfCloudEntry>();
        }

        /// <summary>
        /// Gives the first FilePaneCloudContextMenuScrollViewer in the visual tree the page and the
        /// FilePaneView passed to Init, plus the context menu view model. The cast expects
        /// PageViewModel to implement IFilePaneCloudViewModel. A new ListViewSelector over this
        /// list is created on every load, even if no scroll viewer is found.
        /// </summary>
        private void OnCloudPaneListBox_Loaded(object sender, EventArgs e)
        {
            CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudContextMenuScrollViewer scrollViewer =
                VisualTreeHelperUtils.FindVisualChild<CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudContextMenuScrollViewer>(this);
            if (scrollViewer != null)
            {
                scrollViewer.Init(_page, _slidScrollBarNotifier);
                scrollViewer.ContextMenuViewModel =
                    (this.PageViewModel as CloudStoragePicker.V240.WPFUI.ViewModel.FilePane.IFilePaneCloudViewModel).ContextMenuViewModel;
            }

            _dragSelector = new ListViewSelector(this);
        }

        /// <summary>
        /// Treats the first selected entry as an IPickerFile link and resolves its target shell
        /// item to an entry of a local picker. The result holds one item, or no items when any
        /// selected entry is being renamed or no target is found. At least one entry must be
        /// selected.
        /// </summary>
        public DownloadList CreateDownloadListForSelectedLinkFile()
        {
            var entries = this.GetSelectedEntries();
           
            if (Array.Exists(entries, entry => (entry as WpfCloudEntry).IsEditingNameMode) == false)
            {
                var pickerFile = (entries[0] as WpfCloudEntry).Entry as IPickerFile;

                ShellAPI.IShellItem shellItem = pickerFile.TargetShellItem;
                Picker picker = null;
                CloudStorageService.ICloudEntry targetEntry = null;
                // Picker types are tried in the order PickerTypeHelper.GetValues returns them, and
                // the first local picker whose service recognizes the shell item wins.
                foreach (var originalPickerType in PickerTypeHelper.GetValues())
                {
                    picker = PickerManager.Instance.GetLocalPicker(originalPickerType);
                    if (picker != null)
                    {
                        targetEntry = ((ILocalService)picker.ServiceInternal).TryGetEntryByShellItem(shellItem);
                        if (targetEntry != null)
                            break;
                    }
                }

                // If no picker is matched, use native picker
                if (targetEntry == null)
                {
                    picker = PickerManager.Instance.GetLocalPicker(PickerType.Native);
                    if (picker != null)
                    {
                        // Fallback path: the shell item becomes an ID list and then a file system
                        // path in a 512-character buffer, where a nonzero return means success.
                        // The path is then looked up by ID as a file or a folder in the native
                        // picker's service. If the target is neither, targetEntry stays null and
                        // an empty list is returned.
                        StringBuilder stringBuilder = new StringBuilder(512);
                        IntPtr intPtr;
                        ShellAPI.NativeMethods.SHGetIDListFromObject(shellItem, out intPtr);
                        if (ShellAPI.NativeMethods.SHGetPathFromIDListW(intPtr, stringBuilder) != 0)
                        {
                            string fullPath = stringBuilder.ToString();
                            if (pickerFile.TargetIsFileSystemFile)
                            {
                                targetEntry = picker.ServiceInternal.GetFileById(fullPath);
                            }
                            else if (pickerFile.TargetIsFileSystemFolder)
                            {
                                targetEntry = picker.ServiceInternal.GetFolderById(fullPath);
                            }
                        }
                    }
                }

                // Return DownloadList
                if (targetEntry != null)
                {
                    // When the callback asks for a temp folder, the subfolder is the directory of
                    // the link target's system path, so a target of Docs\a.txt gives Docs;
                    // otherwise it is empty.
                    var tempFilePath = _callback.OnCreateDownloadList() ? Path.GetDirectoryName(pickerFile.TargetSystemPath) : string.Empty;
                    return new DownloadList(new DownloadItem[] { 
                        new DownloadItem(picker, targetEntry, tempFilePath, false) });
                }
            }
            return new DownloadList(new DownloadItem[0]);
        }

        /// <summary>
        /// sharedFileLoadRealFullPath only matters for entries in the shared-files virtual folder,
        /// where it is passed to CreateDownloadItem.
        /// </summary>
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            var entries = GetSelectedEntries();
            var downloadList = new DownloadList();
            return CreateDownloadList(entries, downloadList, sharedFileLoadRealFullPath);
        }

        /// <summary>
        /// Uses every item in the view, in display order, whatever is selected.
        /// </summary>
        public DownloadList CreateDownloadListForAllEntries()
        {
            var entries = new object[this.Items.Count];
            this.Items.CopyTo(entries, 0);
            var downloadList = new DownloadList();
            return CreateDownloadList(entries, downloadList);
        }

        /// <summary>
        /// Builds a relative temp path from the current folder's ancestry when the callback asks
        /// for one, then adds one download item per entry. Entries in the shared-files virtual
        /// folder go through that folder's factory, which handles logged-out clouds and failures;
        /// the list is returned even when some entries were skipped.
        /// </summary>
        DownloadList CreateDownloadList(object[] entries, DownloadList downloadList, bool sharedFileLoadRealFullPath = false)
        {
            string tempFilePath = string.Empty;

            var currentFolder = this.DataContext as WpfCloudFolder;

            var needBuildTempFolder = _callback.OnCreateDownloadList();
            if (needBuildTempFolder)
            {
                // Walks up from the current folder and puts each name plus a separator at the
                // front. For folders A then B, B gives "B\" and A then gives "A\B\". The walk
                // stops at the first ancestor whose Entry is null, so that ancestor and those
                // above it are left out.
                var parentEntry = currentFolder.PickerFolder;
                while (parentEntry != null && parentEntry.Entry != null)
                {
                    tempFilePath = parentEntry.Name + Path.DirectorySeparatorChar + tempFilePath;
                    parentEntry = parentEntry.Parent;
                }
            }

            // This check covers all entries before any is processed, so one entry being renamed or
            // lacking an Entry makes the whole result empty.
            if (Array.Exists(entries, entry => ((entry as WpfCloudEntry).IsEditingNameMode == true ||
                                                ((entry as WpfCloudEntry).Entry == null))) == false)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    var wpfCloudEntry = entries[i] as WpfCloudEntry;
                    var readableFullPath = wpfCloudEntry.Entry.GenerateReadblePath();

                    if ((DataContext as WpfCloudFolder).Entry is PickerEntry.VirtualSharedFilesFolder)
                    {
                        try
                        {
                            var item = PickerEntry.VirtualSharedFilesFolder.CreateDownloadItem(wpfCloudEntry.Entry, tempFilePath, readableFullPath, sharedFileLoadRealFullPath);
                            // A null item shows a warning naming the cloud and returns the pane to
                            // its root. The entry is skipped and the loop goes on, so each further
                            // null item shows the warning again.
                            if (item == null)
                            {
                                var vm = this.PageViewModel as CloudStoragePicker.V240.WPFUI.ViewModel.FilePane.IFilePaneCloudViewModel;
                                if (vm != null)
                                {
                                    string cloudName = PickerEntry.VirtualSharedFilesFolder.GetDownLoadItemCloudName(wpfCloudEntry.Entry);
                                    FlatMessageWindows.DisplayWarningMessage(vm.Owner, string.Format(CloudStoragePickerPaneUI.Properties.Resources.WARNING_CLOUD_LOGED_OUT, cloudName));
                                    vm.BackFilePaneRootViewAction();
                                }
                            }
                            else
                            {
                                downloadList.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception shows a not-found message with the entry's name.
                            // Unless the inner exception is a connect failure or a closed
                            // connection, it also stops sharing that entry; the entry is not added
                            // either way.
                            var vm = this.PageViewModel as CloudStoragePicker.V240.WPFUI.ViewModel.FilePane.IFilePaneCloudViewModel;
                            if (vm != null)
                            {
                                FlatMessageWindows.DipsplayExceptionMessage(vm.RootContext.Owner, new CloudFileNotFoundException(wpfCloudEntry.Entry.Entry.Name), false);
                                var wpfCloudEntries = new List<WpfCloudEntry>();
                                wpfCloudEntries.Add(wpfCloudEntry);
                                if (ex.InnerException is CloudConnectFailureException == false &&
                                    ex.InnerException is CloudConnectionClosedException == false)
                                {
                                    vm.ContextMenuViewModel.StopShareExecuteAction(wpfCloudEntries);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Search results can come from different folders, so the temp path is
                        // rebuilt for each entry from its own parents; parents X then Y give
                        // "X\Y\". Unlike the current-folder walk, this chain continues until
                        // Parent is null, and it overwrites tempFilePath for the remaining
                        // entries.
                        if (needBuildTempFolder && currentFolder.IsSearchFolder)
                        {
                            StringBuilder stringBuilder = new StringBuilder();
                            var parentEntry = ((IPickerEntry)wpfCloudEntry.Entry).Parent;
                            while (parentEntry != null)
                            {
                                stringBuilder.Insert(0, Path.DirectorySeparatorChar).Insert(0, parentEntry.Name);
                                parentEntry = parentEntry.Parent;
                            }
                            tempFilePath = stringBuilder.ToString();
                        }
                        var item = new DownloadItem(wpfCloudEntry.Picker, wpfCloudEntry.Entry.Entry, tempFilePath, readableFullPath, false);
                        downloadList.Add(item);
                    }
                }
            }
            return downloadList;
        }

        /// <summary>
        /// Returns true when the view has no items.
        /// </summary>
        public bool isEmptyFolder()
        {
            return !this.HasItems;
        }

        /// <summary>
        /// Takes the last selected entry out of rename mode before the base handles the stylus
        /// press.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] objs = GetSelectedEntries();

            if (objs != null &&
                objs.Length > 0)
            {
                WpfCloudEntry wpfCloudEntry = objs[objs.Length - 1] as WpfCloudEntry;
                if (wpfCloudEntry != null &&
                    wpfCloudEntry.IsEditingNameMode == true)
                    wpfCloudEntry.IsEditingNameMode = false;
            }

            base.OnStylusButtonDown(e);
        }

        /// <summary>
        /// Passes everything to the base when _mp is null. A tap on the recorded item changes
        /// selection, and a mostly horizontal flick expands the pane. A mostly vertical drag with a
        /// visible scroll bar scrolls, and any other drag continues an expansion or starts
        /// drag-and-drop.
        /// </summary>
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            // Set by FilePaneListViewItem.OnStylusButtonDown to the item under the stylus.
            FilePaneListViewItem touchItemRecord = TouchItemRecord;
            if (e.SystemGesture == System.Windows.Input.SystemGesture.Tap && touchItemRecord != null)
            {
                // Keyboard.Modifiers != ModifierKeys.Control means...
                // 
                // Original Modifiers:  when ctrl is pressed
                // 
                // Scenario:
                // while dragging items and a Tap gesture is fired,
                // Original Modifiers will be ModifierKeys.None 
                // and then entry would lose selection. 
                // This condition will make it as same as when ctrl is pressed.
                // 
                // Modification:
                // add ModifierKeys.Control additionally!
                // Then OnStylusSystemGesture won't fire 
                // and dragging still working fine.
                // 
                if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == 0)
                {
                    // Without Ctrl, the tap makes this item the only selection; with Ctrl, it
                    // toggles the item.
                    UnselectAll();
                    touchItemRecord.IsSelected = true;
                }
                else
                {
                    touchItemRecord.IsSelected = !touchItemRecord.IsSelected;
                }

                touchItemRecord.Focus();
                base.OnStylusSystemGesture(e);
                return;
            }

            // Offsets are start minus current position relative to the scroll viewer, so a
            // positive xOffset means the stylus moved left, and ExpandFilePaneExecuteAction then
            // gets true.
            System.Windows.Point touchCurrentPos = e.GetPosition(this.ScrollViewer);
            double xOffset = _touchStartPos.X - touchCurrentPos.X;
            double yOffset = _touchStartPos.Y - touchCurrentPos.Y;

            if (e.SystemGesture == System.Windows.Input.SystemGesture.Flick)
            {
                // Horizontal only when the x movement is strictly larger; x=40 and y=10 expands
                // with true, while equal offsets do not.
                if (this.PageViewModel != null && Math.Abs(xOffset) > Math.Abs(yOffset))
                {
                    // Lets later Drag gestures with mostly horizontal movement keep expanding the
                    // pane.
                    _expandingMode = true;
                    this.PageViewModel.ExpandFilePaneExecuteAction(xOffset > 0);
                    e.Handled = true;
                    return;
                }
                else if (Math.Abs(xOffset) == 0 && Math.Abs(yOffset) == 0)
                {
                    // sometimes flic fire lates twice
                    // treat it as a tap
                    // set _isHandled to false
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }

            // Captures the stylus to the source element, starts panning feedback on the window
            // handle and passes the move to _mp. Any exception from ProcessMove is swallowed, so
            // the gesture is still marked handled.
            if (e.SystemGesture == System.Windows.Input.SystemGesture.Drag &&
                Math.Abs(yOffset) > Math.Abs(xOffset) &&
                ScrollViewer.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible &&
                touchItemRecord != null)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);
                _scrollingMode = true;
                // The presentation source is cast to HwndSource, so the list must be hosted in a
                // Win32 window.
                NativeMethods.BeginPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle);
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
                }
                catch
                {
                }

                e.Handled = true;
            }
            else if (e.SystemGesture == System.Windows.Input.SystemGesture.Drag)
            {
                if (Math.Abs(xOffset) == 0 && Math.Abs(yOffset) == 0)
                {
                    // sometimes drag fire lates twice
                    // treat it as a tap
                    // set _isHandled to false
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
                else if (this.PageViewModel != null && _expandingMode == true && Math.Abs(xOffset) > Math.Abs(yOffset))
                {
                    // Only reached after a flick has set _expandingMode.
                    this.PageViewModel.ExpandFilePaneExecuteAction(xOffset > 0);
                    e.Handled = true;
                    return;
                }

                // use there judgement before DoDragDrop() to fix dragging issue

                if (touchItemRecord == null)
                {
                    return;
                }

                // Dragging an unselected item drags only that item, while dragging a selected one
                // keeps the whole selection.
                if (!touchItemRecord.IsSelected)
                {
                    UnselectAll();
                    touchItemRecord.IsSelected = true;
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
        /// Reads the page's DataContext, which is null before Init or when it is another type.
        /// </summary>
        protected override CloudStoragePicker.V240.WPFUI.ViewModel.FilePane.FilePaneViewModelBase PageViewModel
        {
            get { return _page.DataContext as CloudStoragePicker.V240.WPFUI.ViewModel.FilePane.FilePaneViewModelBase; }
        }

        /// <summary>
        /// Unlike the mouse path in FilePaneListViewItem, this adds the current folder to recents
        /// whatever DoDragDropInternal returns.
        /// </summary>
        protected override void DoDragDrop()
        {
            DoDragDropInternal();
            AddCurrentFolderToRecent();
        }

        /// <summary>
        /// Same capture, feedback and swallowed ProcessMove errors as the scroll branch of
        /// OnStylusSystemGesture.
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
        /// Refreshes the manage panel and options on every change, even when the base event is
        /// suppressed. With no selection, the base event and preview reset happen only if
        /// NeedFireSelectedChangedEvent is set. Otherwise SelectionMode is set to Single or
        /// Multiple by count for the base call and preview update, then restored.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            (this.PageViewModel as CloudStoragePicker.V240.WPFUI.ViewModel.FilePane.IFilePaneCloudViewModel).ListViewModel.SetManageFilePanel();
            (this.PageViewModel as CloudStoragePicker.V240.WPFUI.ViewModel.FilePane.IFilePaneCloudViewModel).ListViewModel.SetManageFilesOptions();

            if (this.SelectedItems.Count == 0)
            {
                if (NeedFireSelectedChangedEvent)
                {
                    base.OnSelectionChanged(e);
                    PreviewItem = null;
                }
                _selectedItemsList.Clear();
                return;
            }

            // Runs even when the event is suppressed, so _selectedItemsList follows every change.
            SyncSelectedItem(e);
            if (NeedFireSelectedChangedEvent)
            {
                var oldSelectionMode = this.SelectionMode;
                if (this.SelectedItems.Count == 1)
                {
                    this.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                }
                else
                {
                    this.SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
                }
                base.OnSelectionChanged(e);
                SetPreViewItem(e);
                this.SelectionMode = oldSelectionMode;
            }
        }

        /// <summary>
        /// Clears the preview when the callback rejects it. A single added item becomes the
        /// preview. A Ctrl removal with nothing added picks the first item in display order that
        /// equals SelectedItems[0] or SelectedItems[1]; if none matches, the preview stays
        /// unchanged. Every other case goes to SetPreViewItemWhenMultiItemsAdded.
        /// </summary>
        void SetPreViewItem(SelectionChangedEventArgs e)
        {
            if (_callback.ValidateQuavoTorVersionForPreview())
            {
                if (e.AddedItems.Count == 1)
                {
                    PreviewItem = e.AddedItems[0] as WpfCloudEntry;
                }
                else if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 0 && _ctrlKeyPressed && !_shiftKeyPressed)
                {
                    foreach (var item in this.Items)
                    {
                        if ((this.SelectedItems.Count > 0 && this.SelectedItems[0] == item)
                            || (this.SelectedItems.Count > 1 && this.SelectedItems[1] == item))
                        {
                            PreviewItem = item as WpfCloudEntry;
                            return;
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
        /// Make Preview Item is visible
        /// </summary>
        public void MakePreviewItemVisible()
        {
            if (PreviewItem != null)
            {
                // Does nothing when no preview item is set. UpdateLayout forces a layout pass
                // after scrolling, so the item is placed before the caller continues.
                this.ScrollIntoView(PreviewItem);
                // To make sure that PreviewItem is fully visible 
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// In cloud pane view case, if selected items whose count >=2, 
        /// PreiewItem will always be the FIRST item, so should make "PreviewItem" correct.
        /// </summary>
        /// <param name="e"> e</param>
        void SetPreViewItemWhenMultiItemsAdded(SelectionChangedEventArgs e)
        {
            // Keeps the current preview while its ID is still in _selectedItemsList, otherwise
            // uses the most recently added tracked entry. With no preview, SelectedItem is used.
            if (PreviewItem != null)
            {
                // make last item as PreviewItem 
                // that is not in _selectedItemsList
                if (_selectedItemsList.Exists(entry => entry.ID == PreviewItem.ID) == false)
                {
                    PreviewItem = _selectedItemsList[_selectedItemsList.Count - 1];
                }

            }
            else
                PreviewItem = SelectedItem as WpfCloudEntry;

        }

        /// <summary>
        /// Added items are appended in event order, and each removed item drops its first equal
        /// match.
        /// </summary>
        void SyncSelectedItem(SelectionChangedEventArgs e)
        {
            for (int i = 0; i < e.AddedItems.Count; i++)
                _selectedItemsList.Add(e.AddedItems[i] as WpfCloudEntry);

            if (e.RemovedItems.Count > 0)
            {
                for (int i = 0; i < e.RemovedItems.Count; i++)
                    _selectedItemsList.Remove(e.RemovedItems[i] as WpfCloudEntry);
            }
        }

        /// <summary>
        /// These flags follow only key events that reach this list, and SetPreViewItem uses them to
        /// spot a Ctrl removal without Shift.
        /// </summary>
        void CloudPaneListView_KeyDown(object sender, KeyEventArgs e)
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

        void CloudPaneListView_KeyUp(object sender, KeyEventArgs e)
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

        /// <summary>
        /// Passes DataContext as a WpfCloudFolder, which is null if it is another type. Does
        /// nothing when no action was given to Init.
        /// </summary>
        public void AddCurrentFolderToRecent()
        {
            if (_addRecentFolder != null)
            {
                _addRecentFolder.Invoke(this.DataContext as WpfCloudFolder);
            }
        }
    }

    /// <summary>
    /// Pinned-root list that never produces download items. Its scroll viewer is found among its
    /// ancestors and cached on first access.
    /// </summary>
    public class RootPinFolderListView : FilePaneListView
    {
        public override DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false)
        {
            return new DownloadList(new DownloadItem[0]);
        }

        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    _scrollViewer = VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
                }
                return _scrollViewer;
            }
        }
    }

    // Summary:
    //     ListViewItem class for FilePaneListView.
    class FilePaneListViewItem : ListViewItem
    {
        /// <summary>
        /// The drag start point is taken relative to this item. _validStartPoint is true only when
        /// mouse capture succeeded and the selected entry was not being renamed.
        /// </summary>
        System.Windows.Point _dragStartPoint;
        bool _validStartPoint;
        bool _mouseLeftButtonDownWithCtrl;
        bool _mouseLeftButtonDownAndSelected;
        FilePaneListView _parentListBox;

        /// <summary>
        /// The handler for a mouse release outside the captured element clears the drag state and
        /// releases capture, so a release elsewhere leaves no drag pending.
        /// </summary>
        public FilePaneListViewItem(FilePaneListView parentListBox)
        {
            if (ParentListBox == null)
            {
                ParentListBox = parentListBox;
            }

            System.Windows.Input.Mouse.AddPreviewMouseUpOutsideCapturedElementHandler(this, new MouseButtonEventHandler((sender, e) =>
            {
                _validStartPoint = false;
                if (System.Windows.Input.Mouse.Captured == this)
                {
                    System.Windows.Input.Mouse.Capture(null);
                }
            }));
        }

        private FilePaneListView ParentListBox
        {
            get
            {
                return _parentListBox;
            }
            set
            {
                _parentListBox = value;
            }
        }

        public bool ValidStartPoint
        {
            get
            {
                return _validStartPoint;
            }
            set
            {
                _validStartPoint = value;
            }
        }

        /// <summary>
        /// Stylus-promoted presses go straight to the base. The item captures the mouse for its
        /// subtree, and drag-start validity is set only for CloudPaneListView and RootPaneListView
        /// parents.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseLeftButtonDown(e);
                return;
            }

            _dragStartPoint = e.GetPosition(this);

            if (ParentListBox is CloudPaneListView)
            {
                var selectedItem = (ParentListBox as CloudPaneListView).SelectedItem as WpfCloudEntry;
                _validStartPoint = System.Windows.Input.Mouse.Capture(this, System.Windows.Input.CaptureMode.SubTree)
                    && (selectedItem == null || selectedItem.IsEditingNameMode == false);
            }
            else if (ParentListBox is RootPaneListView)
            {
                var selectedItem = (ParentListBox as RootPaneListView).SelectedItem as WpfRecentEntry;
                _validStartPoint = System.Windows.Input.Mouse.Capture(this, System.Windows.Input.CaptureMode.SubTree)
                    && (selectedItem == null || selectedItem.IsEditingNameMode == false);
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseLeftButtonDown(e);
                return;
            }

            // A normal release ends any pending drag and releases capture.
            _validStartPoint = false;
            if (System.Windows.Input.Mouse.Captured == this)
            {
                System.Windows.Input.Mouse.Capture(null);
            }

            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// A drag starts once the pointer moves more than the system minimum drag distance on
        /// either axis; with a threshold of 4, a 5-unit move starts it. Clearing _validStartPoint
        /// afterwards means one drag per press, and recents are updated only for a cloud list whose
        /// drag returned true.
        /// </summary>
        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseMove(e);
                return;
            }

            var position = e.GetPosition(this);
            var diff = _dragStartPoint - position;
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                if (_validStartPoint == true)
                {
                    var result = ParentListBox.DoDragDropInternal();

                    var cloudListView = ParentListBox as CloudPaneListView;
                    if (cloudListView != null && result)
                        cloudListView.AddCurrentFolderToRecent();
                    _validStartPoint = false;
                }
            }

            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// Stylus presses are marked handled. A press without Shift on an already-selected item is
        /// swallowed, so the base does not collapse a multi-selection before a possible drag, and
        /// the choice waits for the button release.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }

            if (this.IsSelected == false || (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0)
            {
                base.OnMouseLeftButtonDown(e);
                return;
            }
            this.Focus();
            _mouseLeftButtonDownAndSelected = true;
            _mouseLeftButtonDownWithCtrl = (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != 0;
            e.Handled = true;
        }
         
        /// <summary>
        /// After a press on a selected item, Ctrl deselects it; otherwise the other items are
        /// cleared while the event is suppressed. The flag is restored before this item is
        /// reselected, so that last change raises a single selection event.
        /// </summary>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnMouseLeftButtonUp(e);
                return;
            }

            if (this.IsSelected == true && _mouseLeftButtonDownAndSelected == true)
            {
                _mouseLeftButtonDownAndSelected = false;
                if (_mouseLeftButtonDownWithCtrl)
                {
                    this.IsSelected = false;
                }
                else
                {
                    ParentListBox.NeedFireSelectedChangedEvent = false;
                    ParentListBox.UnselectAll();
                    ParentListBox.NeedFireSelectedChangedEvent = true;
                    this.IsSelected = true;
                }
            }
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            // Records this item for the parent's tap and drag gesture handling.
            ParentListBox.TouchItemRecord = this;
            base.OnStylusButtonDown(e);
        }
    }

}
