/*
 * A list view for cloud entries that starts shell drag-and-drop of its selection and turns stylus
 * input into scrolling, pane expansion or dragging. Subclasses build the download list; Init
 * supplies the refresh and delete callbacks run after a drop, chosen by the reported effects. When
 * the touch processors exist, stylus down, move and up feed a manipulation processor, whose
 * completion seeds a timer-driven inertia processor; both report through ScrollToItem. Moves over
 * a touched item go to DoGesture, which runs at most once per touch while _isHandled is false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI
{
    public abstract class FilePaneListView : ListView, IWPFDragSource
    {
        /// <summary>
        /// Width and height in pixels of each shell image requested for the drag image, and of the
        /// combined image.
        /// </summary>
        public const int DragImageSize = 96;
        /// <summary>
        /// Minimum horizontal stylus speed, in position units per millisecond since touch down,
        /// that turns on expanding mode; for example 30 units in 400 ms gives 0.075 and qualifies.
        /// </summary>
        public const double SpeedOfFlickExpand = 0.05;

        private Action _refreshContents;
        private DownloadList _downloadList;
        /// <summary>
        /// True when the last drag ended by releasing the left button without Escape; reset at the
        /// start of each drag.
        /// </summary>
        private bool _dropped = false;
        private Action _deleteContents;
        private Action<string[], string[]> _filterDelete;
        private WPFDataObject _dataObject;
        /// <summary>
        /// Snapshot of the entries that were selected when the current or most recent drag began.
        /// </summary>
        private WpfCloudEntry[] _dragEntries = null;

        /// <summary>
        /// Both processors stay null when they cannot be created, and the stylus down and up
        /// handlers then skip touch processing.
        /// </summary>
        protected IManipulationProcessor _mp;
        protected IInertiaProcessor _ip;
        protected DispatcherTimer _timer;
        protected ScrollViewer _scrollViewer;
        protected bool _scrollingMode = false;        // set true after scrolling inertia added
        protected bool _expandingMode = false;        // set true after switch directory inertia added
        protected bool _isHandled = false;            // Stylus realted method only handle once when each touch
        protected Point _touchStartPos;
        protected int _touchStartTime;
        /// <summary>
        /// Vertical scroll offset captured at touch down; ScrollToItem measures movement from it
        /// and ListBoxItemHeight reads the item at this index.
        /// </summary>
        protected double _scrollOffsetItemRecord;
        /// <summary>
        /// Item under the current touch, cleared on stylus up and leave; while it is set, stylus
        /// moves go to DoGesture instead of the manipulation processor.
        /// </summary>
        private FilePaneListViewItem _touchItemRecord = null;
        /// <summary>
        /// Cached height of one item, measured on first use and then reused for the life of the
        /// control.
        /// </summary>
        private double? _listBoxItemHeight = null;

        public abstract DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false);

        public WPFDataObject DragDataObject
        {
            get
            {
                return _dataObject;
            }
        }

        public DownloadList DragItems
        {
            get
            {
                return _downloadList;
            }
        }

        /// <summary>
        /// Null when the DataContext is not a WpfCloudFolder.
        /// </summary>
        public WpfCloudFolder DragItemsParent
        {
            get
            {
                try
                {
                    return DataContext as WpfCloudFolder;
                }
                catch
                {
                    return null;
                }
            }
        }

        public WpfCloudEntry[] DragEntries
        {
            get { return _dragEntries; }
        }

        public bool Dropped
        {
            get
            {
                return _dropped;
            }
        }

        public bool NeedFireSelectedChangedEvent { get; set; }

        /// <summary>
        /// The post-drop refresh and delete steps run only after this has stored the callbacks; a
        /// null callback just skips its step.
        /// </summary>
        public void Init(Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete)
        {
            _refreshContents = refreshContents;
            _deleteContents = deleteContents;
            _filterDelete = filterDelete;
            NeedFireSelectedChangedEvent = true;
        }

        public object[] GetSelectedEntries()
        {
            // Copies the selection into a new array, so callers hold a snapshot that later
            // selection changes do not alter.
            object[] temp = new object[this.SelectedItems.Count];
            this.SelectedItems.CopyTo(temp, 0);

            return temp;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated item container gets a reference back to this list view.
            return new FilePaneListViewItem(this);
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            // Releasing the left button without Escape counts as a drop; cancelling with Escape
            // leaves _dropped false.
            if (!e.EscapePressed && ((e.KeyStates & DragDropKeyStates.LeftMouseButton) == 0))
            {
                _dropped = true;
            }
            base.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Runs a full drag of the selection and returns true only when the data object reports a
        /// performed effect other than None. It returns false when drag preparation throws, when
        /// the selection yields no download items, or when the control has no window source. Other
        /// DoDragDrop failures propagate after the temporary directory is removed. After the drop,
        /// the source is deleted, filter-deleted or refreshed depending on the effects.
        /// </summary>
        internal bool DoDragDropInternal()
        {
            try
            {
                (PageViewModel as IFilePaneCloudViewModel).PrepareDragDrop().WaitWithMsgPump();
            }
            catch
            {
                return false;
            }

            var downloadList = CreateDownloadListForSelectedEntries();
            bool isInternalDragDrop = false;

            if (downloadList.Count > 0)
            {
                WpfCloudEntry[] temp = Array.ConvertAll(GetSelectedEntries(), item => (WpfCloudEntry)item);
                _dragEntries = temp;

                // The data object needs the native window handle, so without a hosting window no
                // drag starts.
                var source = (HwndSource)PresentationSource.FromDependencyObject(this);
                if (source == null) return false;

                // Each drag gets a fresh, randomly named temporary directory for the data object.
                // It is removed afterwards unless the drop target takes over the temporary items.
                string dragSourceHelperTempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(dragSourceHelperTempPath);

                _downloadList = downloadList;
                _dataObject = new WPFDataObject(source.Handle, dragSourceHelperTempPath, this);
                using (_dataObject)
                {
                    DragDropEffects dragDropEffect = DragDropEffects.Copy;

                    // Copy is always offered, and Move is added when the first entry allows moving
                    // a file or folder; the first entry decides for the whole selection.
                    if (downloadList[0].entry.GetCapability(downloadList[0].entry is ICloudFile ? EntryCapability.MoveFile : EntryCapability.MoveFolder))
                    {
                        dragDropEffect |= DragDropEffects.Move;
                    }

                    // Reset here so that only OnQueryContinueDrag during this drag sets the value.
                    _dropped = false;
                    InitDragSourceHelper(downloadList);

                    // When the first entry is Shared, Copy becomes the preferred effect while Move
                    // may still be allowed.
                    if (downloadList[0].PickerType == PickerType.Shared)
                    {
                        // don't display move cursor in CreatedShared
                        _dataObject.SetPerferredEffect(DragDropEffects.Copy);
                    }

                    DragDropEffects effect = DragDropEffects.None;
                    try
                    {
                        // Blocks until the drop completes or is cancelled and returns the effect
                        // reported by the target.
                        effect = DragDrop.DoDragDrop(this, _dataObject, dragDropEffect);
                    }
                    catch (Exception exception)
                    {
                        bool ignore = false;
                        if (exception is COMException)
                        {
                            var comException = exception as COMException;
                            // Only this COM error with the in-progress message is swallowed;
                            // execution then continues with effect still None.
                            if (comException.ErrorCode == unchecked((int)0x80004005))
                            {
                                if (comException.Message.ToString().Contains("A drag operation is already in progress"))
                                {
                                    // DefaultFolderPicker may open an ICloudFilePicker Window when already open A created Window
                                    // In this case, DoDragDrop will throw above exception, but we can ignore it
                                    ignore = true;
                                }
                            }
                        }

                        // Any other failure removes the temporary directory before rethrowing,
                        // because the cleanup below is skipped.
                        if (!ignore)
                        {
                            Directory.Delete(dragSourceHelperTempPath, true);
                            throw exception;
                        }
                    }

                    if (_dataObject != null)
                    {
                        if (!_dataObject.TargetManageTempItems)
                            Directory.Delete(dragSourceHelperTempPath, true);

                        string[] includeFilter = _dataObject.IncludeFilter;
                        string[] excludeFilter = _dataObject.ExcludeFilter;
                        // The return value follows the data object's own record of the performed
                        // effect, not the value DoDragDrop returned.
                        var performedEffect = _dataObject.CheckPerformedEffect();
                        isInternalDragDrop = performedEffect != DragDropEffects.None;
                        // DoDragDrop reported Move but the data object did not perform the move,
                        // so the source is removed here. The filtered delete is used when that
                        // callback exists and the data object carries a filter; otherwise the
                        // plain delete is used.
                        if (effect == DragDropEffects.Move && performedEffect != DragDropEffects.Move)
                        {
                            if (_filterDelete != null && (includeFilter != null || excludeFilter != null))
                            {
                                _filterDelete(includeFilter, excludeFilter);
                            }
                            else if (_deleteContents != null)
                            {
                                _deleteContents();
                            }
                        }
                        else if ((downloadList[0].PickerType == PickerType.Shared) && effect == DragDropEffects.None
                            && (performedEffect == DragDropEffects.Move) && (!_dataObject.CheckInternalDrop()))
                        {
                            // For a Shared first entry, a move the data object performed to a
                            // target outside this picker, while DoDragDrop reported None, also
                            // removes the source.
                            if (_deleteContents != null)
                            {
                                _deleteContents();
                            }
                        }
                        else if (_refreshContents != null)
                        {
                            // Any other move only refreshes the contents, and only when the drop
                            // was not internal.
                            if (performedEffect == DragDropEffects.Move
                                || effect == DragDropEffects.Move)
                            {
                                if (!_dataObject.CheckInternalDrop())
                                    _refreshContents();
                            }
                        }
                    }
                }
                // Cleared so DragDataObject reads null once the drag is over; the using block has
                // already disposed it.
                _dataObject = null;
            }

            return isInternalDragDrop;
        }

        private void InitDragSourceHelper(DownloadList downloadList)
        {
            // Collects shell images for at most the first four entries. Entries with no shell
            // item, or whose image request returns non-zero, are left out, and the combined image
            // still receives the full count.
            List<IntPtr> images = new List<IntPtr>();
            for (int i = 0; i < Math.Min(4, downloadList.Count); i++)
            {
                bool isLowerLayer;
                var item = CloudEntryExt.GetShellItem(downloadList[i].entry, out isLowerLayer);
                if (item != null)
                {
                    IntPtr image;
                    // Lower-layer items get an icon only; others get an image resized to fit the
                    // square.
                    var option = (isLowerLayer) ? SIIGBF.SIIGBF_ICONONLY : SIIGBF.SIIGBF_RESIZETOFIT;
                    var result = ((IShellItemImageFactory)item).GetImage(new SIZE(DragImageSize, DragImageSize), option, out image);
                    if (result == 0)
                    {
                        images.Add(image);
                    }
                }
            }

            _dataObject.Image = UIUtils.CombineDragImage(images, DragImageSize, DragImageSize, downloadList.Count);
            _dataObject.InitDrag(this);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Touch processors are created only when Win7Feature is on. A failed creation is
            // swallowed and leaves them null, which turns off the processor-driven paths.
            if (UIFeature.Win7Feature)
            {
                try
                {
                    _mp = new ManipulationProcessorClass();
                    _ip = new InertiaProcessorClass();
                }
                catch
                {
                }
            }

            if (_mp != null && _ip != null)
            {
                // Both processors report deltas to one handler, told apart by inInertia: false for
                // the live touch and true for inertia.
                _mp.ManipulationDelta += delegate(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation) { OnManipulationDelta(x, y, translationDeltaX, translationDeltaY, scaleDelta, expansionDelta, rotationDelta, cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation, false); };
                _mp.ManipulationCompleted += new ManipulationEvents_ManipulationCompletedEventHandler(OnManipulationCompleted);
                // Only vertical translation is tracked, so sideways movement never scrolls the
                // list.
                _mp.put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS.MANIPULATION_TRANSLATE_Y);

                _ip.ManipulationDelta += delegate(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation) { OnManipulationDelta(x, y, translationDeltaX, translationDeltaY, scaleDelta, expansionDelta, rotationDelta, cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation, true); };
                _ip.ManipulationCompleted += new ManipulationEvents_ManipulationCompletedEventHandler(OnManipulationCompleted);
                _ip.put_DesiredDeceleration(0.002f); // pixels/ms^2

                // The inertia processor has no clock of its own; while inertia runs, this timer
                // calls Process every 10 ms at input priority.
                _timer = new DispatcherTimer(DispatcherPriority.Input);
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                _timer.Tick += OnTimerTick;
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            _ip.Process();
        }

        private void OnManipulationDelta(float x, float y,
            float translationDeltaX, float translationDeltaY,
            float scaleDelta, float expansionDelta, float rotationDelta,
            float cumulativeTranslationX, float cumulativeTranslationY,
            float cumulativeScale, float cumulativeExpansion, float cumulativeRotation,
            bool inInertia)
        {
            if (_scrollingMode)
            {
                // Distance is measured from the touch start, so a positive value means the finger
                // moved up and the list moves toward later items.
                ScrollToItem(_touchStartPos.Y - y, inInertia);
            }
        }

        private void OnManipulationCompleted(float x, float y,
            float cumulativeTranslationX, float cumulativeTranslationY,
            float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
        {
            // Both processors share this handler. A running timer means inertia has just finished,
            // so the timer stops and panning feedback ends. Otherwise the live touch ended, and
            // its velocity and release point seed the inertia processor.
            if (_scrollingMode)
            {
                if (_timer.IsEnabled)
                {
                    _scrollingMode = false;
                    _timer.Stop();
                    var src = (HwndSource)PresentationSource.FromVisual(this);
                    NativeMethods.EndPanningFeedback(src.Handle, false);
                    return;
                }

                float velocityX = _mp.GetVelocityX();
                float velocityY = _mp.GetVelocityY();

                _ip.Reset();
                _ip.put_InitialVelocityX(velocityX);
                _ip.put_InitialVelocityY(velocityY);
                _ip.put_InitialOriginX(x);
                _ip.put_InitialOriginY(y);

                _timer.Start();
            }
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            base.OnStylusButtonDown(e);
            if (_mp == null) return;
            // The start position (in ScrollViewer coordinates), the tick count and the scroll
            // offset captured here are what later gesture and scroll code measures against.
            Point touchStartPos = e.GetPosition(ScrollViewer);
            _touchStartTime = Environment.TickCount;
            _touchStartPos = touchStartPos;
            _scrollingMode = false;
            _expandingMode = false;
            // Set true so DoGesture does not run for this touch until a system gesture handler
            // clears it.
            _isHandled = true;
            _scrollOffsetItemRecord = ScrollViewer.VerticalOffset;
            _mp.ProcessDown(e.StylusDevice.Id, (float)touchStartPos.X, (float)touchStartPos.Y);

            // A new touch during inertia stops the inertia and its panning feedback.
            if (_timer.IsEnabled)
            {
                _timer.Stop();
                var src = (HwndSource)PresentationSource.FromVisual(this);
                NativeMethods.EndPanningFeedback(src.Handle, false);
            }
        }

        protected override void OnStylusButtonUp(StylusButtonEventArgs e)
        {
            base.OnStylusButtonUp(e);
            if (_mp == null) return;

            Point touchEndPos = e.GetPosition(ScrollViewer);
            _mp.ProcessUp(e.StylusDevice.Id, (float)touchEndPos.X, (float)touchEndPos.Y);

            TouchItemRecord = null;
            // Capture is released only when the element that raised the event holds it.
            if (e.StylusDevice.Captured == e.OriginalSource)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
            }
        }

        protected override void OnStylusMove(StylusEventArgs e)
        {
            Point touchCurrentPos = e.GetPosition(ScrollViewer);

            // With no touched item and no scroll in progress, moves feed only the manipulation
            // processor and stop here; processor errors are ignored.
            if (_mp != null && TouchItemRecord == null && !_scrollingMode)
            {
                e.Handled = true;
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
                }
                catch (Exception) { }

                return;
            }

            // Elapsed milliseconds since touch down; a zero time skips both the speed check and
            // the gesture, so the speed division never sees zero.
            int time = Environment.TickCount - _touchStartTime;
            double xOffset = Math.Abs(touchCurrentPos.X - _touchStartPos.X);
            if (time != 0 && (xOffset / time) > SpeedOfFlickExpand)
            {
                _expandingMode = true;
            }

            // Because a successful gesture sets _isHandled again, DoGesture runs at most once per
            // touch.
            if (time != 0 && _isHandled == false && DoGesture(touchCurrentPos, e))
            {
                _isHandled = true;
                e.Handled = true;
            }
            else
            {
                base.OnStylusMove(e);
            }
        }

        /// <summary>
        /// Chooses one gesture from the movement since touch down, in this order. Vertical scroll
        /// applies when vertical movement dominates, the scroll bar is visible and an item is
        /// touched. Pane expansion applies when horizontal movement dominates and expanding mode is
        /// on; leftward movement (positive xOffset) is passed as true. A horizontal drag of the
        /// touched item comes last. Returns false when none applies.
        /// </summary>
        private bool DoGesture(Point touchCurrentPos, StylusEventArgs e)
        {
            double xOffset = _touchStartPos.X - touchCurrentPos.X;
            double yOffset = _touchStartPos.Y - touchCurrentPos.Y;
            FilePaneListViewItem item = TouchItemRecord;

            if (Math.Abs(yOffset) > Math.Abs(xOffset) &&
                ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible &&
                item != null)
            {
                // Scroll
                DoScroll(touchCurrentPos, e);
                return true;
            }
            else if (PageViewModel != null && _expandingMode && Math.Abs(xOffset) > Math.Abs(yOffset))
            {
                // Expand
                PageViewModel.ExpandFilePaneExecuteAction(xOffset > 0);
                _expandingMode = true;
                return true;
            }
            else if (Math.Abs(xOffset) > Math.Abs(yOffset) && item != null)
            {
                // Dragging an unselected item makes it the only selection; dragging a selected
                // item drags the whole selection.
                if (!item.IsSelected)
                {
                    UnselectAll();
                    item.IsSelected = true;
                }

                // Drag
                DoDragDrop();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overridable so subclasses can change what a touch drag does; the default ignores the
        /// result of DoDragDropInternal.
        /// </summary>
        protected virtual void DoDragDrop()
        {
            DoDragDropInternal();
        }

        protected virtual void DoScroll(Point touchCurrentPos, StylusEventArgs e)
        {
            // System gesture events go to the gesture handler; plain stylus moves go to the move handler.
            var gestureArgs = e as StylusSystemGestureEventArgs;
            if (gestureArgs != null)
                base.OnStylusSystemGesture(gestureArgs);
            else
                base.OnStylusMove(e);
        }

        #region File Pane ViewModel

        /// <summary>
        /// Null when the DataContext is not a FilePaneViewModelBase; the expand path checks for
        /// that first.
        /// </summary>
        protected virtual FilePaneViewModelBase PageViewModel
        {
            get
            {
                return DataContext as FilePaneViewModelBase;
            }
        }

        #endregion

        protected override void OnStylusLeave(StylusEventArgs e)
        {
            base.OnStylusLeave(e);

            // Leaving the control ends the touch on its item just as lifting the stylus does.
            TouchItemRecord = null;

            if (e.StylusDevice.Captured == e.OriginalSource)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
            }
        }

        /// <summary>
        /// Turns a pixel distance from the touch start into an item index and scrolls to it. Past
        /// the first or last full page, it reports the overshoot in pixels to the panning feedback.
        /// With 20-pixel items, a record of 5 and yOffset 60, the target is item 8. With yOffset
        /// -140 the target is -2, and 40 pixels of overshoot are reported.
        /// </summary>
        private void ScrollToItem(double yOffset, bool inInertia)
        {
            int offsetToItem = (int)(_scrollOffsetItemRecord + yOffset / ListBoxItemHeight);
            // Last index at which a full viewport of items still fits; for example 50 items in a
            // 200-pixel viewport of 20-pixel items gives 40.
            int maxForContent = this.Items.Count - (int)(ScrollViewer.ActualHeight / ListBoxItemHeight);

            double additionalOffset;
            if (offsetToItem <= 0 && yOffset < 0)
            {
                additionalOffset = -(yOffset + _scrollOffsetItemRecord * ListBoxItemHeight);
            }
            else if (offsetToItem >= maxForContent)
            {
                additionalOffset = (maxForContent - _scrollOffsetItemRecord) * ListBoxItemHeight - yOffset;
            }
            else
            {
                additionalOffset = 0;
            }

            var src = (HwndSource)PresentationSource.FromVisual(this);
            NativeMethods.UpdatePanningFeedback(src.Handle, 0, (long)additionalOffset, inInertia);
            ScrollViewer.ScrollToVerticalOffset(offsetToItem);
        }

        private double ListBoxItemHeight
        {
            get
            {
                if (_listBoxItemHeight == null)
                {
                    // Measured from the container at the recorded scroll index, so that container
                    // must already exist when this first runs.
                    _listBoxItemHeight = (ItemContainerGenerator.ContainerFromIndex((int)_scrollOffsetItemRecord) as ListBoxItem).ActualHeight;
                }

                return _listBoxItemHeight.Value;
            }
        }

        protected virtual ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    // Finds the first ScrollViewer below this control in the visual tree;
                    // subclasses may look elsewhere.
                    _scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this);
                }

                return _scrollViewer;
            }
        }

        internal FilePaneListViewItem TouchItemRecord
        {
            get { return _touchItemRecord; }
            set { _touchItemRecord = value; }
        }

        #region IWPFDragSource Members

        Dispatcher IWPFDragSource.Dispatcher
        {
            get { return this.Dispatcher; }
        }

        #endregion
    }
}
