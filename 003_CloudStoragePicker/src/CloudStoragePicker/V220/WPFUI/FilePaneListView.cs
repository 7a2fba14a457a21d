using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using CloudStorageService;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using WpfDragDropHelper = CloudStoragePicker.V230.WPFUI.WpfDragDropHelper;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// Implements common behavior of list view.
    /// </summary>
    public abstract class FilePaneListView : ListView, IWPFDragSource
    {
        /// <summary>
        /// Size of drag-drop image.
        /// </summary>
        public const int DragImageSize = 96;

        /// <summary>
        /// The average velocity (Pixels/millisecond) when sliding touch input.
        /// </summary>
        public const double SpeedOfFlickExpand = 0.05;

        /// <summary>
        /// Callback used for refreshing contents.
        /// </summary>
        private Action _refreshContents = null;

        /// <summary>
        /// Contents to be dragged.
        /// </summary>
        private DownloadList _downloadList;

        /// <summary>
        /// True if drop actioh has been handled.
        /// </summary>
        private bool _dropped;

        /// <summary>
        /// Callback used for deleting contents.
        /// </summary>
        private Action _deleteContents = null;

        /// <summary>
        /// Manipulation processor.
        /// </summary>
        protected IManipulationProcessor _mp;

        /// <summary>
        /// Inertia processor.
        /// </summary>
        protected IInertiaProcessor _ip;

        /// <summary>
        /// The timer which generates ticks when inertia handling.
        /// </summary>
        protected DispatcherTimer _timer;

        /// <summary>
        /// The scroll viewer.
        /// </summary>
        protected ScrollViewer _scrollViewer;

        /// <summary>
        /// A value indicating wether panning window is running.
        /// </summary>
        protected bool _scrollingMode;

        /// <summary>
        /// Value showing wether this pane is expanding.
        /// </summary>
        protected bool _expandingMode;

        /// <summary>
        /// A value showing wether isHandled record has been operated.
        /// </summary>
        protected bool _isHandled;

        /// <summary>
        /// The position where touch starts.
        /// </summary>
        protected Point _touchStartPos;

        /// <summary>
        /// The Tick where touch starts.
        /// </summary>
        protected int _touchStartTime;

        /// <summary>
        /// The position of touch when touch begins.
        /// </summary>
        protected double _scrollOffsetItemRecord;

        /// <summary>
        /// The item which is touched.
        /// </summary>
        private FilePaneListViewItem _touchItemRecord;

        /// <summary>
        /// The actual height of ListBoxItem.
        /// </summary>
        private double? _listBoxItemHeight;

        /// <summary>
        /// OLE DataObject used for drag&drop.
        /// </summary>
        private WPFDataObject _dataObject;

        /// <summary>
        /// Gets data object used for drag drop;
        /// </summary>
        public WPFDataObject DragDataObject
        {
            get
            {
                return _dataObject;
            }
        }

        /// <summary>
        /// Gets contents to be dragged.
        /// </summary>
        public DownloadList DragItems
        {
            get
            {
                return _downloadList;
            }
        }

        /// <summary>
        /// Gets parent of the drag items.
        /// </summary>
        public WpfCloudFolder DragItemsParent
        {
            get
            {
                return this.DataContext as WpfCloudFolder;
            }
        }

        /// <summary>
        /// Gets a value indicating if drop action has been handled.
        /// </summary>
        public bool Dropped
        {
            get
            {
                return _dropped;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating wether needing to fire selecteditems changed event.
        /// </summary>
        public bool NeedFireSelectedChangedEvent
        {
            get;
            set;
        }
        

        /// <summary>
        /// Initialize the callbacks used for refreshing and deleting.
        /// </summary>
        /// <param name="refreshContents">Callback used for refreshing contents after dragging out.</param>
        /// <param name="deleteContents">Callback used for deleting contents.</param>
        public void Init(Action refreshContents, Action deleteContents)
        {
            _refreshContents = refreshContents;
            _deleteContents = deleteContents;
            this.NeedFireSelectedChangedEvent = true;
        }
        /// <summary>
        /// Gets the selected entries
        /// </summary>
        /// <returns>Objects array of the selected entries.</returns>
        public object[] GetSelectedEntries()
        {
            object[] objs = new object[this.SelectedItems.Count];
            this.SelectedItems.CopyTo(objs, 0);
            return objs;
        }
        #region ListViewItem
        /// <summary>
        /// Override the methods to return the customized type	ListViewItem.
        /// </summary>
        /// <returns>The created type.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FilePaneListViewItem(this);
        }
        #endregion
        /// <summary>
        /// Check mous state.
        /// </summary>
        /// <param name="e">Parameter indicating mouse state.</param>
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            // A release of the left button without Escape counts as a drop; Escape or a button
            // still held leaves the flag unchanged.
            if (!e.EscapePressed && ((e.KeyStates & DragDropKeyStates.LeftMouseButton) == 0))
            {
                _dropped = true;
            }
            base.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Do drag-drop operation.
        /// </summary>
        /// <returns>Returns true if drag is not canceled.</returns>
        internal bool DoDragDropInternal()
        {
            DownloadList downloads = this.CreateDownloadListForSelectedEntries(); // Get the underlying cloud entries.
            bool bDroppedInternal = false; // True if dropped in same process.
            if (downloads.Count > 0)
            {
                HwndSource hwndSouce = (HwndSource)PresentationSource.FromDependencyObject(this);
                // Create temporary directory for downloading cloud files.
                string strTempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(strTempDirectory);
                _downloadList = downloads;
                // The local copy is kept so the finally block can still dispose the object if the
                // field is changed during the drag.
                WPFDataObject dataObject = _dataObject = new WPFDataObject(hwndSouce.Handle, strTempDirectory, this);
                try
                {
                    DragDropEffects dragDropEffects = DragDropEffects.Copy;

                    // Only the first entry is checked, so Move is offered for the whole selection
                    // when the first entry allows it; a file needs the Move capability and a
                    // folder needs the Delete capability.
                    if (CloudFileExtension.GetCapability(downloads[0].entry, downloads[0].entry is ICloudFile ? EntryCapability.Move : EntryCapability.Delete))
                    {
                        dragDropEffects |= DragDropEffects.Move;
                    }

                    // Reset before the drag starts; OnQueryContinueDrag sets it to true when the
                    // button is released without Escape.
                    _dropped = false;
                    InitDragSourceHelper(downloads);
                    // In save-file mode only Copy is preferred, even though Move may have been
                    // added to the allowed effects above.
                    if (downloads[0].PickerType == PickerType.SaveFile)
                    {
                        // If this is saving file, can only copy file back to Cloud. Cut operation is prohibitted.
                        WpfDragDropHelper.SetPerferredEffect(_dataObject, DragDropEffects.Copy);
                    }

                    DragDropEffects dropped = DragDrop.DoDragDrop(this, _dataObject, dragDropEffects);

                    if (_dataObject != null)
                    {
                        // The temporary folder is kept when the drop target has taken over the
                        // temporary items; otherwise it is removed with its contents once
                        // DoDragDrop returns.
                        if (!_dataObject.TargetManageTempItems)
                        {
                            // Delete the temporary directory for downloading cloud files.
                            Directory.Delete(strTempDirectory, true);
                        }

                        DragDropEffects performedEffect = WpfDragDropHelper.CheckPerformedEffect(_dataObject);
                        bDroppedInternal = (performedEffect != DragDropEffects.None);

                        // Items are deleted from the list when the system reports Move but the
                        // target did not perform the move itself, or when a save-file drag ends
                        // with no effect reported, the helper recorded a Move and the drop was not
                        // internal.
                        if ((dropped == DragDropEffects.Move && performedEffect != DragDropEffects.Move) || // Drop on an application that can handle move operation correctly.
                            (downloads[0].PickerType == PickerType.SaveFile && dropped == DragDropEffects.None && performedEffect == DragDropEffects.Move && !WpfDragDropHelper.CheckInternalDrop(_dataObject))) // Drop on an internal tree or list, we should update the file list. Drop on an external tree or list, we should not. We can not remove the file if the drop opreation is Cut.
                        {
                            if (_deleteContents != null)
                            {
                                _deleteContents();
                            }
                        }
                        else
                        {
                            if (_refreshContents != null)
                            {
                                // Refresh happens only after a move-like result that did not land
                                // inside this process; internal drops leave the list unchanged
                                // here.
                                if (performedEffect == DragDropEffects.Move || dropped == DragDropEffects.Move)
                                {
                                    if (!WpfDragDropHelper.CheckInternalDrop(_dataObject))
                                    {
                                        _refreshContents();
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (dataObject != null)
                    {
                        dataObject.Dispose();
                    }
                }

                // Cleared after dispose so DragDataObject never hands out a disposed object.
                _dataObject = null;
            }

            // True only when the helper recorded a performed effect other than None; false for an
            // empty selection.
            return bDroppedInternal;
        }

        /// <summary>
        /// Init drag source helper to show feedback.
        /// </summary>
        /// <param name="downloadList">The downloads of files.</param>
        private void InitDragSourceHelper(DownloadList downloadList)
        {
            List<IntPtr> bitmaps = new List<IntPtr>();
            // At most four thumbnails are drawn, while the full count is passed on so the drag
            // image can show how many items are dragged.
            for (int i = 0; i < Math.Min(4, downloadList.Count); i++)
            {
                bool bitmapOnly;
                object shellItem = downloadList[i].entry.GetShellItem(out bitmapOnly);
                if (shellItem != null)
                {
                    IntPtr bitmap;
                    // Entries that only offer an icon ask for the icon; others ask for a thumbnail
                    // scaled to the 96 by 96 box.
                    SIIGBF flags = bitmapOnly ? SIIGBF.SIIGBF_ICONONLY : SIIGBF.SIIGBF_RESIZETOFIT;
                    // Images that fail to load are skipped, so the list may hold fewer than four
                    // bitmaps or none.
                    if (((IShellItemImageFactory)shellItem).GetImage(new SIZE(DragImageSize, DragImageSize), flags, out bitmap) == WinError.S_OK)
                    {
                        bitmaps.Add(bitmap);
                    }
                }
            }

            //Create the drag image.
            _dataObject.Image = UIUtils.CombineDragImage(bitmaps, DragImageSize, DragImageSize, downloadList.Count);
            //Draw the drag image.
            WpfDragDropHelper.InitDrag(_dataObject, this);
        }

        #region touch and scroll

        /// <summary>
        /// The manipulation processer registers Manipulation-* event
        /// </summary>
        ///<param name="e">Arguments of event generated when initializing.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Touch panning and inertia are only set up when this feature flag is on and both COM
            // processors can be created; every touch handler checks _mp for null and falls back to
            // the base behavior.
            if (UIFeature.Win7Feature)
            {
                try
                {
                    _mp = new ManipulationProcessorClass();
                    _ip = new InertiaProcessorClass();
                }
                catch
                {
                    // Nothing to do if can not determine if the environment supports WPF.
                }
            }

            if (_mp != null && _ip != null)
            {
                _mp.ManipulationDelta +=
                    (float arg1, float arg2, float arg3, float arg4, float arg5,
                    float arg6, float arg7, float arg8, float arg9, float arg10,
                    float arg11, float arg12) => this.OnManipulationDelta(arg1, arg2, arg3,
                    arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, false);

                _mp.ManipulationCompleted +=
                    this.OnManipulationCompleted;

                // Only vertical translation is tracked, so horizontal swipes never reach the
                // scroll path.
                _mp.put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS.MANIPULATION_TRANSLATE_Y);

                _ip.ManipulationDelta +=
                    (float arg1, float arg2, float arg3, float arg4, float arg5,
                    float arg6, float arg7, float arg8, float arg9, float arg10,
                    float arg11, float arg12) =>
                    this.OnManipulationDelta(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, true);

                _ip.ManipulationCompleted +=
                    this.OnManipulationCompleted;

                // A deceleration of 0.002 per ms squared stops a flick at 1 unit per ms after
                // about 500 ms.
                _ip.put_DesiredDeceleration(0.002f); //Default acceleration, in DirectX units per ms ^ 2.

                #region init _timer
                _timer = new DispatcherTimer(DispatcherPriority.Input);
                // Ticks every 10 ms at input priority; each tick advances the inertia processor by
                // one step.
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                _timer.Tick += OnTimerTick;
                #endregion
            }
        }

        /// <summary>
        /// On timer tick, the animation goes on.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnTimerTick(Object sender, EventArgs e)
        {
            _ip.Process();
        }

        /// <summary>
        /// When manipulated, acquire the callback.
        /// </summary>
        /// <param name="x">Position x.</param>
        /// <param name="y">Position y.</param>
        /// <param name="translationDeltaX">Translation delta x.</param>
        /// <param name="translationDeltaY">Translation delta y.</param>
        /// <param name="scaleDelta">Scale delta.</param>
        /// <param name="expansionDelta">Expansion delta.</param>
        /// <param name="rotationDelta">Rotation delta.</param>
        /// <param name="cumulativeTranslationX">Cumulative translation x.</param>
        /// <param name="cumulativeTranslationY">Cumulative translation y.</param>
        /// <param name="cumulativeScale">Cumulative scale.</param>
        /// <param name="cumulativeExpansion">Cumulative expansion.</param>
        /// <param name="cumulativeRotation">Cumulative rotation.</param>
        /// <param name="inInertia">a value indicating if it is manipulated when doing inertia.</param>
        private void OnManipulationDelta(float x, float y, float translationDeltaX, float translationDeltaY,
                float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX,
                float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation, bool inInertia)
        {
            if (_scrollingMode)
            {
                ScrollToItem(_touchStartPos.Y - y, inInertia);
            }
        }

        /// <summary>
        /// When being manipulated, the inertia finished the animation and stopped.
        /// </summary>
        /// <param name="x">Position x.</param>
        /// <param name="y">Position y.</param>
        /// <param name="cumulativeTranslationX">Cumulative translation x.</param>
        /// <param name="cumulativeTranslationY">Cumulative translation y.</param>
        /// <param name="cumulativeScale">Cumulative scale.</param>
        /// <param name="cumulativeExpansion">Cumulative expansion.</param>
        /// <param name="cumulativeRotation">Cumulative rotation.</param>
        private void OnManipulationCompleted(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY,
            float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
        {
            if (_scrollingMode)
            {
                // When the timer is already running, this completion comes from the inertia
                // processor, so the pan ends here. Otherwise the finger has just lifted and
                // inertia is started with the last velocity.
                if (_timer.IsEnabled == true)
                {
                    _scrollingMode = false;
                    _timer.Stop();
                    NativeMethods.EndPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, false);
                }
                else
                {
                    float velocityX = _mp.GetVelocityX(); //The velocity of the X direction.
                    float velocityY = _mp.GetVelocityY(); //The velocity of the Y direction.

                    // The processor is reset so velocity and origin from an earlier flick do not
                    // carry over.
                    _ip.Reset();
                    _ip.put_InitialVelocityX(velocityX);
                    _ip.put_InitialVelocityY(velocityY);
                    _ip.put_InitialOriginX(x);
                    _ip.put_InitialOriginY(y);
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// When stylus button down.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            base.OnStylusButtonDown(e);

            if (_mp == null)
            {
                return;
            }

            Point touchCurrentPos = e.GetPosition(this.ScrollViewer);

            // The start time, position and offset recorded here are the reference for every later
            // move, gesture and over-pan calculation.
            _touchStartTime = Environment.TickCount;
            _touchStartPos = touchCurrentPos;
            _scrollingMode = false;
            _expandingMode = false;
            _isHandled = true;
            _scrollOffsetItemRecord = this.ScrollViewer.VerticalOffset;

            _mp.ProcessDown(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);

            // A new touch during inertia stops the running animation and the over-pan feedback at
            // once.
            if (_timer.IsEnabled == true)
            {
                _timer.Stop();
                NativeMethods.EndPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, false);
            }
        }

        /// <summary>
        /// When stylus button up.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnStylusButtonUp(StylusButtonEventArgs e)
        {
            base.OnStylusButtonUp(e);

            if (_mp == null)
            {
                return;
            }

            Point touchCurrentPos = e.GetPosition(this.ScrollViewer);
            _mp.ProcessUp(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);

            this.TouchItemRecord = null;
            // Capture is released only if the element that raised the event holds it.
            if (e.StylusDevice.Captured == e.OriginalSource)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
            }
        }

        /// <summary>
        /// When stylus moves.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnStylusMove(StylusEventArgs e)
        {
            Point touchCurrentPos = e.GetPosition(this.ScrollViewer);

            // The manipulation processor only gets moves when no item is touched and no scroll is
            // running; these moves are marked handled.
            if (_mp != null && TouchItemRecord == null && !_scrollingMode)
            {
                e.Handled = true;
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
                }
                catch
                {
                    // It's not critical for handling move event, ignore any exception it happens.
                }
            }
            else
            {
                Int32 deltaTime = Environment.TickCount - _touchStartTime;
                // When deltaTime is zero this division gives infinity or NaN, which is why both
                // checks below also require deltaTime to be non-zero.
                Double movingV = Math.Abs(touchCurrentPos.X - _touchStartPos.X) / deltaTime;
                // For example, 40 px in 500 ms gives 0.08 px/ms, which is above 0.05 and so
                // switches to expanding mode.
                if (deltaTime != 0 && movingV > SpeedOfFlickExpand) //Value SpeedOfFlickExpand, the average velocity when sliding touch input.
                {
                    _expandingMode = true;
                }

                // _isHandled makes sure DoGesture runs at most once per touch; it is set on touch
                // down and cleared only by the static-gesture paths.
                if (deltaTime != 0 && !_isHandled && DoGesture(touchCurrentPos, e))
                {
                    _isHandled = true;
                    e.Handled = true;
                }
                else
                {
                    base.OnStylusMove(e);
                }
            }
        }

        /// <summary>
        /// Do scroll and drag, select upon close
        /// </summary>
        /// <param name="touchCurrentPos">The current position this directive acquired.</param>
        /// <param name="e">StylusEventArgs from a touch.</param>
        private bool DoGesture(Point touchCurrentPos, StylusEventArgs e)
        {
            Double deltaX = _touchStartPos.X - touchCurrentPos.X;
            Double deltaY = _touchStartPos.Y - touchCurrentPos.Y;
            FilePaneListViewItem item = this.TouchItemRecord;

            // A mostly vertical move over a scrollable list scrolls, a mostly horizontal fast move
            // expands the pane, and any other horizontal move drags the touched item.
            if (Math.Abs(deltaY) > Math.Abs(deltaX) && this.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible && item != null)
            {
                this.DoScroll(touchCurrentPos, e);
                return true;
            }
            else if (this.PageViewModel != null && _expandingMode && Math.Abs(deltaX) > Math.Abs(deltaY))
            {
                // On RevHequest page, the left is the backward, so change the boolean value.
                this.PageViewModel.ExpandFilePaneExecuteAction(deltaX > 0 ? true : false);
                _expandingMode = true;
                return true;
            }
            else if (Math.Abs(deltaX) > Math.Abs(deltaY) && item != null)
            {
                // Touching an unselected item makes it the only selection before dragging;
                // touching a selected item keeps the current multi-selection.
                if (!item.IsSelected)
                {
                    this.UnselectAll();
                    item.IsSelected = true;
                }
                this.DoDragDrop();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Virtual function for DoDragDrop, add to handle drag action in RevisionHistoryListView
        /// </summary>
        protected virtual void DoDragDrop()
        {
            // We do not do down load, rather, we just copy the files using copy and paste interface.
            // If we use down load interface here, there will be double download items.
            // We need to store the folder and file infomation for download later on.
            this.DoDragDropInternal();
        }

        /// <summary>
        /// Virtual function for DoScroll, add to handle Scroll action in FilePaneListView
        /// </summary>
        /// <param name="touchCurrentPos">Touch point</param>
        /// <param name="e">Event Args</param>
        protected virtual void DoScroll(Point touchCurrentPos, StylusEventArgs e)
        {
            // Gesture arguments go to the base gesture handling; plain move arguments go to the
            // base move handling.
            StylusSystemGestureEventArgs gestureArgs = e as StylusSystemGestureEventArgs;
            if (gestureArgs != null)
            {
                base.OnStylusSystemGesture(gestureArgs);
            }
            else
            {
                base.OnStylusMove(e);
            }
        }

        /// <summary>
        /// The FilePaneViewModelBase of FilePaneListView
        /// </summary>
        protected virtual FilePaneViewModelBase PageViewModel
        {
            get
            {
                return this.DataContext as FilePaneViewModelBase;
            }
        }

        /// <summary>
        /// Handle touch leave
        /// </summary>
        /// <param name="e">Touch event args</param>
        protected override void OnStylusLeave(StylusEventArgs e)
        {
            base.OnStylusLeave(e);

            this.TouchItemRecord = null;
            if (e.StylusDevice.Captured == e.OriginalSource)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
            }
        }

        /// <summary>
        /// Scroll to the offset item, scroll PanningFeedback if needed.
        /// </summary>
        /// <param name="yOffset">The touch moving distance of Y direction.</param>
        /// <param name="inInertia">While it is true, this function is called in inertia.</param>
        private void ScrollToItem(Double yOffset, bool inInertia)
        {
            // The offset is counted in items; for example, with a start offset of 3, a move of 60
            // px and a height of 20 px, the list scrolls to item 6.
            int offsetItems = (int)(_scrollOffsetItemRecord + yOffset / ListBoxItemHeight);  //Touch moving items.
            // For example, 50 items with 10 visible gives a maximum of 40.
            int scrollMax = this.Items.Count - (int)(this.ScrollViewer.ActualHeight / ListBoxItemHeight); //The scroll maximum.
            double overPanDistance;

            //Decide the over pan distance.
            if (offsetItems <= 0 && yOffset < 0)
            {
                // Past the top, the over-pan is the part of the upward pull beyond offset 0; it is
                // passed to the panning feedback so the window can bounce.
                overPanDistance = -(yOffset + _scrollOffsetItemRecord * ListBoxItemHeight);
            }
            else if (offsetItems >= scrollMax)
            {
                // Past the bottom the result is negative; for example, a maximum of 40, a start of
                // 38, a height of 20 and a move of 60 give -20.
                overPanDistance = scrollMax * ListBoxItemHeight - _scrollOffsetItemRecord * ListBoxItemHeight - yOffset;
            }
            else
            {
                overPanDistance = 0;
            }

            NativeMethods.UpdatePanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, 0, (Int64)overPanDistance, inInertia);
            this.ScrollViewer.ScrollToVerticalOffset(offsetItems);
        }

        /// <summary>
        /// Acquire height of the first item in the ListBox.
        /// </summary>
        private double ListBoxItemHeight
        {
            get
            {
                if (_listBoxItemHeight == null)
                {
                    // The height is taken once, from the container at the start offset, and
                    // cached; all items are assumed to share it. If that container is not
                    // generated, this throws a NullReferenceException.
                    _listBoxItemHeight = (this.ItemContainerGenerator.ContainerFromIndex((int)(_scrollOffsetItemRecord)) as ListBoxItem).ActualHeight;
                }
                return (double)_listBoxItemHeight;
            }
        }

        /// <summary>
        /// Gets the scroll viewer of this view.
        /// </summary>
        protected virtual ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    // The base class searches below itself, while the root view overrides this to
                    // search above itself.
                    _scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this, null);
                }
                return _scrollViewer;
            }
        }

       /// <summary>
        /// Gets or sets the item of file pane listed view
        /// </summary>
        internal FilePaneListViewItem TouchItemRecord
        {
            get
            {
                return _touchItemRecord;
            }
            set
            {
                _touchItemRecord = value;
            }
        }

        #endregion
        #region IWPFDragSource Members

        Dispatcher IWPFDragSource.Dispatcher
        {
            get { return this.Dispatcher; }
        }

        #endregion
        /// <summary>
        /// Create download list.
        /// </summary>
        /// <returns>Returns the download list.</returns>
        public abstract DownloadList CreateDownloadListForSelectedEntries();

    }
}
