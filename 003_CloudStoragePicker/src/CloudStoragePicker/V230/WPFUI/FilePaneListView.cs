using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V230.WPFUI;
using CloudStoragePicker.V230.WPFUI.Controls;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.View;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using System.Windows.Interop;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Automation;
using CloudStoragePickerPaneUI.Properties;

namespace CloudStoragePicker.V230.WPFUI
{
    public class RootPaneListView : FilePaneListView
    {
        public override DownloadList CreateDownloadListForSelectedEntries()
        {
            // Every selected item must be a WpfRecentEntry; any other item type causes a null
            // reference in the loop.
            object[] selectedEntries = GetSelectedEntries();

            List<DownloadItem> downloadItemList = new List<DownloadItem>();

            for (int i = 0; i < selectedEntries.Length; ++i)
            {
                WpfRecentEntry reEntry = selectedEntries[i] as WpfRecentEntry;
                // Entries with no picker entry are rebuilt from the stored creator id, auth id and
                // nickname.
                if (reEntry.Entry != null)
                {
                    downloadItemList.Add(new DownloadItem(reEntry.Picker, reEntry.Entry, string.Empty, false));
                }
                else
                {
                    downloadItemList.Add(new DownloadItem(reEntry.PickerCreatorId, reEntry.PickerAuthId, reEntry.AuthNickName, reEntry.UserCloudEntry, string.Empty, string.Empty, false, 0, -1, null));
                }
            }

            return new DownloadList(downloadItemList.ToArray());
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] selectedItems = GetSelectedEntries(); 
            // If a touch lands while the last selected entry is being renamed, rename mode is
            // ended first.
            if( selectedItems != null && selectedItems.Length > 0 )
            {
                WpfRecentEntry currentWpfRecentEntry = selectedItems[selectedItems.Length - 1] as WpfRecentEntry;
                if( currentWpfRecentEntry != null && currentWpfRecentEntry.IsEditingNameMode )
                    currentWpfRecentEntry.IsEditingNameMode = false;
            }
            base.OnStylusButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A mouse-up that follows a flick-expand or touch scroll is swallowed, so it does not
            // also act as a click.
            if (_expandingMode || _scrollingMode)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            // Get the location of the current touch point.
            Point i_currentPoint = e.GetPosition(ScrollViewer);
            // Distances are measured from the touch start: start minus current. A positive
            // horizontal value means the finger moved left. For example, a start X of 300 and a
            // current X of 120 give 180, which expands with true.
            double horizontalMovedLength = _touchStartPos.X - i_currentPoint.X;
            double verticalMovedLength = _touchStartPos.Y - i_currentPoint.Y;
            if (e.SystemGesture == SystemGesture.Flick)
            {
                // A flick that is mostly horizontal expands or collapses the pane instead of
                // scrolling.
                if (PageViewModel != null && Math.Abs(horizontalMovedLength) > Math.Abs(verticalMovedLength))
                {
                    // Handle the panning system gesture here.
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(horizontalMovedLength > 0);
                    e.Handled = true; //Handle the message. The UIElement will not receive the StylusSystemGesture event
                    return;
                }
                else if (Math.Abs(horizontalMovedLength) == 0 && Math.Abs(verticalMovedLength) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }

            FilePaneListViewItem validItem = TouchItemRecord;

            // A mostly vertical drag over a list that can scroll, starting on an item, is passed
            // to the base class to scroll instead of starting a drag-out.
            if (e.SystemGesture == SystemGesture.Drag && Math.Abs(verticalMovedLength) > Math.Abs(horizontalMovedLength) &&
                ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible &&
                validItem != null)
            {
                base.OnStylusSystemGesture(e);
            }
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                if (Math.Abs(verticalMovedLength) == 0 && Math.Abs(horizontalMovedLength) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
                else if (PageViewModel != null && _expandingMode && Math.Abs(horizontalMovedLength) > Math.Abs(verticalMovedLength))
                {
                    PageViewModel.ExpandFilePaneExecuteAction(horizontalMovedLength > 0);
                    e.Handled = true;
                    return;
                }

                if (validItem == null)
                    return;

                // Dragging an unselected item replaces the selection with that item, so only it is
                // dragged out.
                if (!validItem.IsSelected)
                {
                    UnselectAll();
                    validItem.IsSelected = true;
                }
                DoDragDropInternal();
                e.Handled = true;
            }
            else
            {
                base.OnStylusSystemGesture(e);
            }
        }

        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                return DataContext as FilePaneRootViewModel;
            }
        }

        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                    _scrollViewer = VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
                return _scrollViewer;
            }
        }
    }

    public class CloudPaneListView : FilePaneListView
    {
        #region Fields
        #region Private
        private IWpfCallback _callback;
        private Action<WpfCloudFolder> _addRecentFolder;
        private ListViewSelector _dragSelector;
        private bool _isDoubleClick;
        private Page _page;

        private ISlideScrollBarNotifier _slidScrollBarNotifier;
        #endregion

        #region Public

        public bool IsDoubleClick
        {
            set
            {
                this._isDoubleClick = value;
            }

            get
            {
                return this._isDoubleClick;
            }
        }

        public WpfCloudEntry PreviewItem
        {
            set
            {
                SetValue(PreviewItemProperty, value);
            }
            get
            {
                return (WpfCloudEntry)GetValue(PreviewItemProperty);
            }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double SizeColumnWidth
        {
            get { return (double)GetValue(SizeColumnWidthProperty); }
            set { SetValue(SizeColumnWidthProperty, value); }
        }

        #endregion
        #endregion

        public static readonly DependencyProperty PreviewItemProperty =
            DependencyProperty.Register("PreviewItem", typeof(WpfCloudEntry), typeof(CloudPaneListView));
        /// <summary>
        /// This property is registered with owner ListView, not this class.
        /// </summary>
        public static readonly DependencyProperty SizeColumnWidthProperty =
            DependencyProperty.Register("SizeColumnWidth", typeof(double), typeof(ListView),
            new FrameworkPropertyMetadata(Convert.ToDouble(1.0)));

        #region Properties

        public IWpfCallback CallBack
        {
            get
            {
                return _callback;
            }
        }

        #endregion

        public void Init(
            FilePaneView filePaneView,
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
            Init(refreshContents, deleteContents, filterDelete);
            _slidScrollBarNotifier = filePaneView;
        }

        private void OnCloudPaneListBox_Loaded(object sender, EventArgs e)
        {
            AdornedScrollViewer l_scroll_viewer = VisualTreeHelperUtils.FindVisualChild<AdornedScrollViewer>(this, null);
            if (l_scroll_viewer != null)
            {
                l_scroll_viewer.Init(_page, this._slidScrollBarNotifier);
            }
            this._dragSelector = new ListViewSelector(this);
        }

        //===========================================================================
        /// <summary>
        /// Create a DownloadList for selected link file in FilePaneListView.
        /// </summary>
        /// <returns>A DownloadList for selected link file in FilePaneListView.</returns>
        //===========================================================================
        public DownloadList CreateDownloadListForSelectedLinkFile()
        {
            object[] selectedEntries = GetSelectedEntries();
            // No link download list is made while any selected entry is in rename mode, and an
            // empty list is returned instead.
            if (!Array.Exists(selectedEntries, entry => (entry as WpfCloudEntry).IsEditingNameMode))
            {
                // Should only call this function when select one link file.
                IPickerFile linkFile = (selectedEntries[0] as WpfCloudEntry).Entry as IPickerFile;

                // Get target shell item.
                ShellAPI.IShellItem targetShellItem = linkFile.TargetShellItem;

                // Get entry from local picker by target shell item.
                Picker localPicker = null;
                ICloudEntry localEntry = null;
                // Each local picker type is tried in order, and the first service that resolves
                // the target shell item wins.
                foreach (PickerType pickerType in PickerTypeHelper.GetValues())
                {
                    localPicker = PickerManager.Instance.GetLocalPicker(pickerType);
                    if (localPicker != null)
                    {
                        localEntry = (localPicker.ServiceInternal as CloudStorageService.ILocalService).TryGetEntryByShellItem(targetShellItem);
                        if (localEntry != null)
                        {
                            break;
                        }
                    }
                }

                // Get entry from local computer picker.
                if (localEntry == null)
                {
                    localPicker = PickerManager.Instance.GetLocalPicker(PickerType.LocalComputer);

                    if (localPicker != null)
                    {
                        // Get path from shell item.
                        StringBuilder folderPathBuilder = new StringBuilder(512);
                        IntPtr pidl;
                        ShellAPI.NativeMethods.SHGetIDListFromObject(targetShellItem, out pidl);
                        // A nonzero result means the shell item has a file-system path. Targets
                        // without one yield no entry.
                        if (ShellAPI.NativeMethods.SHGetPathFromIDListW(pidl, folderPathBuilder) != 0u)
                        {
                            string folderPath = folderPathBuilder.ToString();

                            if (linkFile.TargetIsFileSystemFile)
                            {
                                localEntry = localPicker.ServiceInternal.GetFileById(folderPath);
                            }
                            else if (linkFile.TargetIsFileSystemFolder)
                            {
                                localEntry = localPicker.ServiceInternal.GetFolderById(folderPath);
                            }
                        }
                    }
                }

                if (localEntry != null)
                {
                    // The target's own directory is used as the destination folder only when the
                    // callback asks for relative paths.
                    return new DownloadList(new DownloadItem[] { new DownloadItem(localPicker, localEntry, _callback.OnCreateDownloadList() ? Path.GetDirectoryName(linkFile.TargetSystemPath) : string.Empty, false) });
                }
            }

            return new DownloadList(new DownloadItem[0]);
        }

        #region UI Events
        public override DownloadList CreateDownloadListForSelectedEntries()
        {
            object[] selectedEntries = GetSelectedEntries();

            DownloadList cbList = new DownloadList();
            string parentFolderRelativePathInSource = string.Empty;
            if (_callback.OnCreateDownloadList())
            {
                IPickerFolder parent = ((WpfCloudFolder)DataContext).PickerFolder;
                // The parent chain is walked up to the root, whose Entry is null. Each name is
                // prepended, giving for example "A\B\" for folder B inside A.
                while (parent != null && parent.Entry != null)
                {
                    parentFolderRelativePathInSource = parent.Name + @"\" + parentFolderRelativePathInSource;
                    parent = parent.Parent;
                }
            }
            // Nothing is added if any selected entry is being renamed or has no cloud entry.
            if (!Array.Exists(selectedEntries, entry => (entry as WpfCloudEntry).IsEditingNameMode || (entry as WpfCloudEntry).Entry == null))
            {
                for (int i = 0; i < selectedEntries.Length; ++i)
                {
                    WpfCloudEntry wpfEntry = selectedEntries[i] as WpfCloudEntry;
                    string relativeEntryPath = wpfEntry.Entry.GenerateReadblePath();
                    if ((DataContext as WpfCloudFolder).Entry is VirtualSharedFilesFolder)
                    {
                        DownloadItem downloadItem;
                        try
                        {
                            // Download sharing files
                            downloadItem = VirtualSharedFilesFolder.CreateDownloadItem(wpfEntry.Entry, parentFolderRelativePathInSource, relativeEntryPath, false);

                            // Can't find cloud root folder CloudEntry
                            if (downloadItem == null)
                            {
                                // Go back to virtual root folder
                                FilePaneCloudViewModel cloudViewModel = PageViewModel as FilePaneCloudViewModel;
                                if (cloudViewModel != null)
                                {
                                    // Get cloud service which is not found
                                    String cloudName = VirtualSharedFilesFolder.GetDownLoadItemCloudName(wpfEntry.Entry);

                                    // Show warning message
                                    FlatMessageWindows.DisplayWarningMessage(
                                        cloudViewModel.Owner, 
                                        string.Format(Resources.WARNING_CLOUD_LOGED_OUT, cloudName)
                                        );

                                    //Back to file pane root
                                    cloudViewModel.BackFilePaneRootViewAction();
                                }
                            }
                            else
                            {
                                cbList.Add(downloadItem);
                            }
                        }
                        catch (Exception e)
                        {
                            FilePaneCloudViewModel cloudViewModel = PageViewModel as FilePaneCloudViewModel;
                            if (cloudViewModel != null)
                            {
                                // Show file not found message window
                                FlatMessageWindows.DipsplayExceptionMessage(cloudViewModel.RootContext.Owner, new CloudFileNotFoundException(wpfEntry.Entry.Entry.Name), false);

                                List<WpfCloudEntry> l_entryList = new List<WpfCloudEntry>();
                                l_entryList.Add(wpfEntry);
                                // Sharing is stopped only for errors that are not connection
                                // failures, so an offline drag does not unshare the file.
                                if (!(e.InnerException is CloudConnectFailureException) && !(e.InnerException is CloudConnectionClosedException))
                                {
                                    // Stop sharing before drag out when file expired caused
                                    cloudViewModel.StopShareExecuteAction(l_entryList);
                                }
                            }
                        }
                    }
                    else
                    {
                        DownloadItem downloadItem = new DownloadItem(wpfEntry.Picker, wpfEntry.Entry.Entry, parentFolderRelativePathInSource, relativeEntryPath, false);
                        cbList.Add(downloadItem);
                    }
                }
            }
            return cbList;
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            object[] selectedItems = GetSelectedEntries();
            if (selectedItems != null && selectedItems.Length > 0)
            {
                WpfCloudEntry currentWpfCloudEntry = selectedItems[selectedItems.Length - 1] as WpfCloudEntry;
                if (currentWpfCloudEntry != null && currentWpfCloudEntry.IsEditingNameMode)
                    currentWpfCloudEntry.IsEditingNameMode = false;
            }

            base.OnStylusButtonDown(e);
        }

        
        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            if (_mp == null)
            {
                base.OnStylusSystemGesture(e);
                return;
            }

            FilePaneListViewItem validItem = TouchItemRecord;

            // A tap selects the item. Ctrl+tap toggles it, without touching the rest of the
            // selection.
            if (e.SystemGesture == SystemGesture.Tap && validItem != null)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                {
                    UnselectAll();
                    validItem.IsSelected = true;
                }
                else
                {
                    // toggle the selection state.
                    validItem.IsSelected = !validItem.IsSelected;
                }
                validItem.Focus();
                base.OnStylusSystemGesture(e);
                return;
            }

            // Get the location of the current touch point.
            Point i_currentPoint = e.GetPosition(ScrollViewer);
            double horizontalMovedLength = _touchStartPos.X - i_currentPoint.X;
            double verticalMovedLength = _touchStartPos.Y - i_currentPoint.Y;
            if (e.SystemGesture == SystemGesture.Flick)
            {
                if (PageViewModel != null && Math.Abs(horizontalMovedLength) > Math.Abs(verticalMovedLength))
                {
                    // Handle the panning system gesture here.
                    _expandingMode = true;
                    PageViewModel.ExpandFilePaneExecuteAction(horizontalMovedLength > 0);
                    e.Handled = true; //Handle the message. The UIElement will not receive the StylusSystemGesture event
                    return;
                }
                else if (Math.Abs(horizontalMovedLength) == 0 && Math.Abs(verticalMovedLength) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
            }

            if (e.SystemGesture == SystemGesture.Drag && Math.Abs(verticalMovedLength) > Math.Abs(horizontalMovedLength) &&
                ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible &&
                validItem != null)
            {
                // A vertical drag on a scrollable list captures the stylus and feeds the move into
                // manipulation, turning the drag into touch scrolling.
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);
                _scrollingMode = true;
                NativeMethods.BeginPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle);
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)i_currentPoint.X, (float)i_currentPoint.Y);
                }
                catch { }
                e.Handled = true; //Handle the message. The UIElement will not receive the StylusSystemGesture event
            }
            else if (e.SystemGesture == SystemGesture.Drag)
            {
                if (Math.Abs(verticalMovedLength) == 0 && Math.Abs(horizontalMovedLength) == 0)
                {
                    e.Handled = true;
                    _isHandled = false;
                    return;
                }
                else if (PageViewModel != null && _expandingMode && Math.Abs(horizontalMovedLength) > Math.Abs(verticalMovedLength))
                {
                    PageViewModel.ExpandFilePaneExecuteAction(horizontalMovedLength > 0);
                    e.Handled = true;
                    return;
                }

                if (validItem == null)
                    return;

                if (!validItem.IsSelected)
                {
                    UnselectAll();
                    validItem.IsSelected = true;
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

        #region Override
        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                return _page.DataContext as FilePaneViewModelBase;
            }
        }

        /// <summary>
        /// A drag started by touch also records the current folder as recent.
        /// </summary>
        protected override void DoDragDrop()
        {
            DoDragDropInternal();
            AddCurrentFolderToRecent();
        }

        protected override void DoScroll(Point touchCurrentPos, StylusEventArgs e)
        {
            e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.Element);
            _scrollingMode = true;
            NativeMethods.BeginPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle);
            try
            {
                _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
            }
            catch { }
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            (PageViewModel as FilePaneCloudViewModel).SetManageFilePanel();
            (PageViewModel as FilePaneCloudViewModel).SetManageFilesOptions();

            // Preview is cleared whenever the selection is not exactly one item.
            if (SelectedItems.Count != 1)
            {
                if (NeedFireSelectedChangedEvent)
                {
                    base.OnSelectionChanged(e);
                    PreviewItem = null;
                }
                return;
            }
            else
            {
                SelectionMode selectionMode = this.SelectionMode;
                // Single mode is forced while the base event fires and the preview is set, then
                // the previous mode is restored.
                SelectionMode = SelectionMode.Single;
                if (NeedFireSelectedChangedEvent)
                {
                    base.OnSelectionChanged(e);
                    
                    // A preview is shown only when the callback validates the required version.
                    var canSetup =_callback.ValidateQuavoTorVersionForPreview();
                    if (canSetup)
                    {
                        PreviewItem = this.SelectedItem as WpfCloudEntry;
                    }
                    else
                    {
                        PreviewItem = null;
                    }
                }
                SelectionMode = selectionMode;
            }
        }
        #endregion

        public void AddCurrentFolderToRecent()
        {
            if (_addRecentFolder != null)
            {
                _addRecentFolder(DataContext as WpfCloudFolder);
            }
        }
    }

    public class RootPinFolderListView : FilePaneListView
    {
        public override DownloadList CreateDownloadListForSelectedEntries()
        {
            return new DownloadList(new DownloadItem[0]);
        }

        protected override ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                    _scrollViewer = VisualTreeHelperUtils.FindAncestor<ScrollViewer>(this);
                return _scrollViewer;
            }
        }
    }

    #region class FilePaneListViewItem

    /// <summary>
    /// Handles the start point of drag action.
    /// </summary>
    class FilePaneListViewItem : ListViewItem
    {
        /// <summary>
        /// The start point for drag.
        /// </summary>
        private Point _dragStartPoint;
        /// <summary>
        /// Indicates whether the start point is valid.
        /// </summary>
        private bool _validStartPoint;

        private bool _mouseLeftButtonDownWithCtrl;
        private bool _mouseLeftButtonDownAndSelected;

        private FilePaneListView _parentListBox;

        public FilePaneListViewItem(FilePaneListView parentListBox)
        {
            // The property is always null in a new instance, so the parent passed in is always
            // stored.
            if (ParentListBox == null)
            {
                ParentListBox = parentListBox;
            }

            // The item captured by another element, release the capture to avoid the bad effect when mouse up outside the element.
            Mouse.AddPreviewMouseUpOutsideCapturedElementHandler(this, (sender, e) =>
                {
                    // Not valid
                    _validStartPoint = false;

                    // The item is captured, reset capture
                    if (Mouse.Captured == this)
                    {
                        Mouse.Capture(null);
                    }
                });
        }

        /// <summary>
        /// the parent listBox
        /// </summary>
        private FilePaneListView ParentListBox
        {
            set { this._parentListBox = value; }
            get { return this._parentListBox; }
        }

        /// <summary>
        /// Indicates whether the start point is valid.
        /// </summary>
        public bool ValidStartPoint
        {
            get { return _validStartPoint; }
            set { _validStartPoint = value; }
        }

        /// <summary>
        /// Handles the start point of drag action.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Stylus-promoted mouse events are left to the stylus gesture handlers of the list
            // view.
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseLeftButtonDown(e);
                return;
            }

            _dragStartPoint = e.GetPosition(this);

            if (ParentListBox is CloudPaneListView)
            {
                WpfCloudEntry wpfEntry = (ParentListBox as CloudPaneListView).SelectedItem as WpfCloudEntry;
                // A drag may start only when this item holds mouse capture and the selected entry
                // is not being renamed. For any other parent type, _validStartPoint is left as it
                // was.
                _validStartPoint = Mouse.Capture(this, CaptureMode.SubTree) && (wpfEntry == null || (!wpfEntry.IsEditingNameMode));
            }
            else if(ParentListBox is RootPaneListView)
            {
                WpfRecentEntry wpfEntry = (ParentListBox as RootPaneListView).SelectedItem as WpfRecentEntry;
                _validStartPoint = Mouse.Capture(this, CaptureMode.SubTree) && (wpfEntry == null || (!wpfEntry.IsEditingNameMode));
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Handles the end point of drag action.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseLeftButtonDown(e);
                return;
            }

            _validStartPoint = false;

            if (Mouse.Captured == this)
            {
                Mouse.Capture(null);
            }

            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Handles the moving to decide whether to drag or not.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnPreviewMouseMove(e);
                return;
            }

            Point pos = e.GetPosition(this);
            Vector diff = _dragStartPoint - pos;

            // A drag starts only after the pointer moves past the system drag threshold on either
            // axis from the press point.
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // Get the dragging item.
                if (_validStartPoint)
                {
                    bool isDraggingItemFound = ParentListBox.DoDragDropInternal();
                    var tmpCloudPaneListVew = ParentListBox as CloudPaneListView;
                    // The folder is added to recent only when the drag actually found an item to
                    // drag.
                    if (tmpCloudPaneListVew != null && isDraggingItemFound)
                    {
                        tmpCloudPaneListVew.AddCurrentFolderToRecent();
                    }
                    // For the end of drag
                    _validStartPoint = false;
                }
            }

            base.OnPreviewMouseMove(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }

            // Pressing an unselected item, or pressing with Shift, keeps the default selection
            // behaviour. Pressing an already-selected item is deferred to button-up so a
            // multi-selection can still be dragged.
            if (!IsSelected || (Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                base.OnMouseLeftButtonDown(e);
                return;
            }

            Focus();

            _mouseLeftButtonDownAndSelected = true;
            _mouseLeftButtonDownWithCtrl = (Keyboard.Modifiers & ModifierKeys.Control) > 0;

            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                base.OnMouseLeftButtonUp(e);
                return;
            }

            if (IsSelected && _mouseLeftButtonDownAndSelected)
            {
                _mouseLeftButtonDownAndSelected = false;

                if (_mouseLeftButtonDownWithCtrl)
                {
                    // A Ctrl+press on a selected item toggles it off on release.
                    IsSelected = false;
                }
                else
                {
                    // Change notification is suppressed while clearing, so the whole change raises
                    // one selection-changed event, the one from selecting this item, and not an
                    // extra event for the emptied selection.
                    ParentListBox.NeedFireSelectedChangedEvent = false;
                    ParentListBox.UnselectAll();
                    ParentListBox.NeedFireSelectedChangedEvent = true;
                    IsSelected = true;
                }
            }

            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            // The touched item is recorded so the list's gesture handlers know which item a tap or
            // drag refers to.
            ParentListBox.TouchItemRecord = this;
            base.OnStylusButtonDown(e);
        }
    }
    #endregion

    class WpfDeletedEventArgs
    {
        CloudStoragePicker.V230.WPFUI.Model.WpfCloudEntry _parentFolder;
        CloudStoragePicker.V230.WPFUI.Model.WpfCloudEntry[] _deletedEntries;

        public WpfDeletedEventArgs(WpfCloudEntry parentFolder, WpfCloudEntry[] deletedEntries)
        {
            this._parentFolder = parentFolder;
            this._deletedEntries = deletedEntries;
        }

        public WpfCloudEntry ParentEntry
        {
            get { return this._parentFolder; }
        }

        public WpfCloudEntry[] DeletedEntries
        {
            get { return this._deletedEntries; }
        }
    }

    class WpfRenamedEventArgs : EventArgs
    {
        CloudStoragePicker.V230.WPFUI.Model.WpfCloudEntry _parentEntry;
        string _oldEntryId;
        CloudStoragePicker.V230.WPFUI.Model.WpfCloudEntry _newEntry;

        public WpfRenamedEventArgs(WpfCloudEntry parentEntry, string oldEntryId, WpfCloudEntry newEntry)
        {
            this._parentEntry = parentEntry;
            this._oldEntryId = oldEntryId;
            this._newEntry = newEntry;
        }

        public WpfCloudEntry ParentEntry
        {
            get { return this._parentEntry; }
        }

        public String OldEntryId
        {
            get { return this._oldEntryId; }
        }

        public WpfCloudEntry NewEntry
        {
            get { return this._newEntry; }
        }
    }

    #region class FileSizeConverter

    // sorting as string on column headers (e.g. "6 bytes" sorts before "50 bytes"
    // of individual items won't work. use a converter to display the values, but sort on the number of bytes.
    class FileSizeConverter : IValueConverter
    {
        private const int SFBS_FLAGS_ROUND_TO_NEAREST_DISPLAYED_DIGIT = 1;

        #region IValueConverter
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Any value that cannot be converted to Int64 ends up as a null display value
                // instead of an exception reaching the binding.
                return StrFormatByteSize(System.Convert.ToInt64(value));
            }
            catch
            {
                return null;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
        #endregion
        #region Methods
        private static string StrFormatByteSize(long size)
        {
            StringBuilder sb = new StringBuilder(24);
            try
            {   // for large file size
                // illegal (less more than zero) file size may cause StrFormatByteSizeEx() failed                
                if (NativeMethods.StrFormatByteSizeEx(((size < 0L) ? (-size) : size), SFBS_FLAGS_ROUND_TO_NEAREST_DISPLAYED_DIGIT, sb, 24) == 0)
                {   // the returned value will be zero if successful
                    if (size < 0L)
                    {
                        sb.Insert(0, '-');
                    }
                    return sb.ToString();
                }
            }
            catch
            {   // let StrFormatByteSize() handle it
                // This runs only when the Ex call throws. It passes the signed size as is, and if
                // it also fails the method returns null.
                if (NativeMethods.StrFormatByteSize(size, sb, 24))
                {
                    return sb.ToString();
                }
            }

            return null;
        }
        #endregion
    } 
    #endregion
}
