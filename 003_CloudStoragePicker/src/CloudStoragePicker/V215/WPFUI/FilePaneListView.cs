/*
 * Turns pen and touch input on a list of cloud entries into shell drag-and-drop, touch scrolling
 * with inertia, or a request to expand the file pane. A stylus press records the start point, the
 * time and the scroll offset. Later moves either go to the manipulation processor or are sorted by
 * DoGesture into a scroll, an expand or a drag. A drag asks the subclass for a DownloadList of the
 * selection and stages a temp folder and a WPFDataObject with a drag image. It then runs
 * DragDrop.DoDragDrop and calls the delete or refresh callback given to Init, depending on the
 * effects reported. The manipulation and inertia processors share _scrollingMode and _timer, whose
 * ticks drive inertia after the finger lifts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CloudStorageService;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Controls;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker;
using CloudStoragePicker.V215.WPFUI.ViewModel;
using WpfDragDropHelper = CloudStoragePicker.V230.WPFUI.WpfDragDropHelper;

namespace CloudStoragePicker.V215.WPFUI
{
    public abstract class FilePaneListView : ListView, IWPFDragSource
    {
        /// <summary>
        /// Pixel width and height of each shell thumbnail requested for the drag image, also used
        /// as the tile size when the thumbnails are combined.
        /// </summary>
        public const int DragImageSize = 96;

        /// <summary>
        /// Horizontal speed threshold in pixels per millisecond since the press; faster movement
        /// switches on _expandingMode, e.g. 10 px in 100 ms gives 0.1, which is above the
        /// threshold.
        /// </summary>
        public const double SpeedOfFlickExpand = 0.05;

        Action _refreshContents;

        /// <summary>
        /// Selection captured for the current drag, exposed through DragItems while DoDragDrop
        /// runs.
        /// </summary>
        DownloadList _downloadList;

        /// <summary>
        /// Set by OnQueryContinueDrag once the left button is released without Escape; reset before
        /// each drag.
        /// </summary>
        bool _dropped = false;

        Action _deleteContents;

        protected IManipulationProcessor _mp;

        protected IInertiaProcessor _ip;

        protected System.Windows.Threading.DispatcherTimer _timer;

        protected ScrollViewer _scrollViewer;

        protected bool _scrollingMode; //滚动模式

        protected bool _expandingMode; //resize模式

        /// <summary>
        /// While true, OnStylusMove skips DoGesture. It is set on each press and after a gesture is
        /// handled, so a gesture is classified at most once until something clears it.
        /// </summary>
        protected bool _isHandled;

        /// <summary>
        /// Touch或Stylus按下的点，无论识别成什么手势
        /// </summary>
        protected Point _touchStartPos;

        /// <summary>
        /// Environment.TickCount at the press, used to turn horizontal travel into a speed.
        /// </summary>
        protected int _touchStartTime;

        /// <summary>
        /// ScrollViewer.VerticalOffset at the press; ScrollToItem adds to it in item units, and
        /// ListBoxItemHeight uses it as a container index.
        /// </summary>
        protected double _scrollOffsetItemRecord;

        /// <summary>
        /// Row under the current touch, cleared on stylus-up and stylus-leave; while it is null and
        /// not scrolling, moves go to the manipulation processor instead of gesture recognition.
        /// </summary>
        FilePaneListViewItem _touchItemRecord;

        /// <summary>
        /// Cached row height, filled on first use and not recomputed.
        /// </summary>
        private double? _listBoxItemHeight;

        /// <summary>
        /// Each pane turns the current selection into the items handed to the drag data object;
        /// DoDragDropInternal does nothing when the returned list is empty.
        /// </summary>
        public abstract DownloadList CreateDownloadListForSelectedEntries();

        private WPFDataObject _dataObject;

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
        /// Folder shown by this pane, or null when the DataContext is not a WpfCloudFolder.
        /// </summary>
        public WpfCloudFolder DragItemsParent
        {
            get
            {
                return this.DataContext as WpfCloudFolder;
            }
        }

        public bool Dropped
        {
            get
            {
                return _dropped;
            }
        }

        public bool NeedFireSelectedChangedEvent
        {
            get;
            set;
        }

        /// <summary>
        /// Both callbacks may be null; DoDragDropInternal checks each before calling it.
        /// </summary>
        public void Init(Action refreshContents, Action deleteContents)
        {
            _refreshContents = refreshContents;
            _deleteContents = deleteContents;
            NeedFireSelectedChangedEvent = true;
        }

        /// <summary>
        /// Copies the selection into a new array in SelectedItems order, so later selection changes
        /// do not alter it; the array is empty when nothing is selected.
        /// </summary>
        public object[] GetSelectedEntries()
        {
            object[] picked = new object[this.SelectedItems.Count];
            this.SelectedItems.CopyTo(picked, 0);
            return picked;
        }

        /// <summary>
        /// Every row container is created with a reference back to this list.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FilePaneListViewItem(this);
        }

        /// <summary>
        /// The drag loop queries this repeatedly; a release of the left button without Escape
        /// counts as a drop.
        /// </summary>
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            if (!e.EscapePressed && ((e.KeyStates & DragDropKeyStates.LeftMouseButton) == 0))
            {
                _dropped = true;
            }

            base.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Runs a blocking shell drag of the selection. Copy is always offered, and Move is added
        /// when the first entry has the Sharing capability (files) or the Relationship capability
        /// (other entries). After DoDragDrop returns, the temp folder is removed unless the target
        /// took charge of it, and the reported effects choose between the delete and refresh
        /// callbacks.
        /// </summary>
        internal void DoDragDropInternal()
        {
            DownloadList downloadList = CreateDownloadListForSelectedEntries();
            if (downloadList.Count > 0)
            {
                HwndSource source = (HwndSource)HwndSource.FromDependencyObject(this);
                // A new, randomly named folder under the user temp path, handed to the data object
                // as the staging area for dropped content.
                string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(tempFolder);
                _downloadList = downloadList;
                // _dataObject stays set for the whole drag so DragDataObject and
                // InitDragSourceHelper can reach it; the using block disposes it afterwards.
                using (WPFDataObject dataObject = _dataObject = new WPFDataObject(source.Handle, tempFolder, this))
                {

                    DragDropEffects allowedEffects = DragDropEffects.Copy;

                    if (CloudFileExtension.GetCapability(downloadList[0].entry, downloadList[0].entry is ICloudFile ? EntryCapability.Sharing : EntryCapability.Relationship))
                    {
                        allowedEffects |= DragDropEffects.Move;
                    }
                    _dropped = false;
                    this.InitDragSourceHelper(downloadList);

                    // For open-only pickers, Copy is marked as the preferred effect even when Move
                    // is allowed.
                    if (downloadList[0].PickerType == PickerType.OnlyOpen)
                    {
                        WpfDragDropHelper.SetPerferredEffect(_dataObject, DragDropEffects.Copy);
                    }
                    // Blocks until the drop completes or is cancelled.
                    DragDropEffects dragDropEffects = DragDrop.DoDragDrop(this, _dataObject, allowedEffects);

                    if (_dataObject != null)
                    {
                        // The temp folder and its contents are deleted unless the target reported
                        // that it manages the temp items.
                        if (!_dataObject.TargetManageTempItems)
                        {
                            Directory.Delete(tempFolder, true);
                        }

                        DragDropEffects performedEffect = WpfDragDropHelper.CheckPerformedEffect(_dataObject);

                        // Delete runs when DoDragDrop returned Move but the target reported
                        // another performed effect. It also runs for an open-only picker when
                        // DoDragDrop returned None, the target reported Move and the drop was not
                        // internal. Otherwise refresh runs when either value is Move and the drop
                        // was not internal.
                        if (((dragDropEffects == DragDropEffects.Move) && (performedEffect != DragDropEffects.Move)) ||
                            (downloadList[0].PickerType == PickerType.OnlyOpen && dragDropEffects == DragDropEffects.None && performedEffect == DragDropEffects.Move && !WpfDragDropHelper.CheckInternalDrop(_dataObject)))
                        {
                            if (_deleteContents != null)
                            {
                                _deleteContents();
                            }
                        }
                        else if (_refreshContents != null && (performedEffect == DragDropEffects.Move || dragDropEffects == DragDropEffects.Move) && !WpfDragDropHelper.CheckInternalDrop(_dataObject))
                        {
                            _refreshContents();
                        }
                    }
                }
                // Cleared after disposal so DragDataObject returns null outside a drag.
                _dataObject = null;
            }
        }

        /// <summary>
        /// Builds the drag image from the shell thumbnails of at most the first four entries.
        /// Entries with no shell item, or whose GetImage fails, are skipped, but the full count is
        /// still passed to CombineDragImage. The data object is then registered with the drag
        /// helper.
        /// </summary>
        private void InitDragSourceHelper(DownloadList downloadList)
        {
            List<IntPtr> hBitmaps = new List<IntPtr>();

            for (int i = 0; i < Math.Min(4, downloadList.Count); i++)
            {
                bool downloaded;
                object shellItem = downloadList[i].entry.GetShellItem(out downloaded);
                if (shellItem != null)
                {
                    IntPtr hBitmap;
                    // Downloaded entries ask for the icon only; the others ask for a thumbnail
                    // resized to fit.
                    SIIGBF filter = downloaded ? SIIGBF.SIIGBF_ICONONLY : SIIGBF.SIIGBF_RESIZETOFIT;
                    // A return of zero (S_OK) means hBitmap holds the image.
                    if (((IShellItemImageFactory)shellItem).GetImage(new SIZE(DragImageSize, DragImageSize), filter, out hBitmap) == 0)
                    {
                        hBitmaps.Add(hBitmap);
                    }
                }
            }

            _dataObject.Image = UIUtils.CombineDragImage(hBitmaps, DragImageSize, DragImageSize, downloadList.Count);
            WpfDragDropHelper.InitDrag(_dataObject, this);
        }

        /// <summary>
        /// Touch scrolling is set up only when the Win7 feature flag is on and both processors can
        /// be created. A failure is swallowed and leaves the fields null, and the stylus handlers
        /// then skip the processor path.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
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
                // Both processors feed OnManipulationDelta; the inInertia flag tells the panning
                // feedback whether the motion comes from the finger or from inertia.
                _mp.ManipulationDelta += (float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation) =>
                {
                    OnManipulationDelta(x, y, translationDeltaX, translationDeltaY, scaleDelta, expansionDelta, rotationDelta, cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation, false);
                };
                _mp.ManipulationCompleted += OnManipulationCompleted;
                // Only vertical translation is tracked.
                _mp.SupportedManipulations = MANIPULATION_PROCESSOR_MANIPULATIONS.MANIPULATION_TRANSLATE_Y;

                _ip.ManipulationDelta += (float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation) =>
                {
                    OnManipulationDelta(x, y, translationDeltaX, translationDeltaY, scaleDelta, expansionDelta, rotationDelta, cumulativeTranslationX, cumulativeTranslationY, cumulativeScale, cumulativeExpansion, cumulativeRotation, true);
                };
                _ip.ManipulationCompleted += OnManipulationCompleted;
                _ip.DesiredDeceleration = 0.002f;

                // The inertia processor advances only when Process is called, so this 10 ms timer
                // at Input priority calls it; OnManipulationCompleted starts the timer.
                _timer = new DispatcherTimer(DispatcherPriority.Input);
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                _timer.Tick += new EventHandler(OnTimerTick);
            }
        }

        void OnTimerTick(object sender, EventArgs e)
        {
            _ip.Process();
        }

        /// <summary>
        /// Deltas act only while _scrollingMode is set. The offset is measured from the press
        /// point, so a finger moving up gives a positive value and moves the list toward later
        /// items.
        /// </summary>
        private void OnManipulationDelta(float x, float y, float translationDeltaX, float translationDeltaY, float scaleDelta, float expansionDelta, float rotationDelta, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation, bool inInertia)
        {
            if (_scrollingMode)
            {
                ScrollToItem(_touchStartPos.Y - y, inInertia);
            }
        }

        /// <summary>
        /// Called once per processor for a flick. From the manipulation processor the timer is
        /// idle, so the release velocity and origin seed the inertia processor and the timer
        /// starts. From the inertia processor the timer is running, so scrolling mode ends, the
        /// timer stops and panning feedback is closed.
        /// </summary>
        void OnManipulationCompleted(float x, float y, float cumulativeTranslationX, float cumulativeTranslationY, float cumulativeScale, float cumulativeExpansion, float cumulativeRotation)
        {
            if (_scrollingMode)
            {
                if (_timer.IsEnabled)
                {
                    _scrollingMode = false;
                    _timer.Stop();
                    NativeMethods.EndPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, false);
                }
                else
                {
                    float vx = _mp.GetVelocityX();
                    float vy = _mp.GetVelocityY();
                    _ip.Reset();
                    _ip.InitialVelocityX = vx;
                    _ip.InitialVelocityY = vy;
                    _ip.InitialOriginX = x;
                    _ip.InitialOriginY = y;
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Resets per-gesture state on each press. _isHandled starts true, so OnStylusMove does not
        /// try DoGesture until it is cleared; RootPaneListView clears it on a motionless flick or
        /// drag. A press during inertia stops the inertia.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            base.OnStylusButtonDown(e);
            if (_mp == null)
            {
                return;
            }
            Point pos = e.GetPosition(this.ScrollViewer);

            _touchStartTime = Environment.TickCount;
            _touchStartPos = pos;
            _scrollingMode = false;
            _expandingMode = false;
            _isHandled = true;
            _scrollOffsetItemRecord = ScrollViewer.VerticalOffset;
            _mp.ProcessDown(e.StylusDevice.Id, (float)pos.X, (float)pos.Y);
            if (_timer.IsEnabled)
            {
                _timer.Stop();
                NativeMethods.EndPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, false);
            }
        }

        /// <summary>
        /// The release may complete the manipulation and so start inertia; the touched row is then
        /// forgotten, and stylus capture held by the source element is released.
        /// </summary>
        protected override void OnStylusButtonUp(StylusButtonEventArgs e)
        {
            base.OnStylusButtonUp(e);
            if (_mp == null)
            {
                return;
            }

            Point pos = e.GetPosition(this.ScrollViewer);
            _mp.ProcessUp(e.StylusDevice.Id, (float)pos.X, (float)pos.Y);

            TouchItemRecord = null;
            if (e.StylusDevice.Captured == e.OriginalSource)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
            }
        }

        /// <summary>
        /// With a processor, no touched row and no scrolling, the move goes to the manipulation
        /// processor, is marked handled and has its exceptions swallowed. Otherwise the horizontal
        /// speed since the press may switch on expanding mode. DoGesture gets a chance while
        /// _isHandled is false, and moves it does not handle reach the base ListView.
        /// </summary>
        protected override void OnStylusMove(StylusEventArgs e)
        {
            Point cp = e.GetPosition(this.ScrollViewer);

            if (_mp != null && TouchItemRecord == null && !_scrollingMode)
            {
                e.Handled = true;
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)cp.X, (float)cp.Y);
                }
                catch (Exception)
                {

                }
                return;
            }

            int elapseTick = Environment.TickCount - _touchStartTime;
            double distance = Math.Abs(cp.X - _touchStartPos.X);
            // A zero elapsed time is skipped, which avoids dividing by zero.
            if (elapseTick != 0 && distance / elapseTick > SpeedOfFlickExpand)
            {
                _expandingMode = true;
            }

            if (elapseTick != 0 && !_isHandled && DoGesture(cp, e))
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
        /// Classifies the move by its dominant axis, with deltas taken as start minus current. A
        /// vertical move with a visible scrollbar and a touched row scrolls. A horizontal move in
        /// expanding mode with a view model expands the pane, passing x &gt; 0 (the stylus moved
        /// left). A horizontal move over a touched row drags. Returns false otherwise.
        /// </summary>
        bool DoGesture(Point touchCurrentPos, StylusEventArgs e)
        {
            double x = _touchStartPos.X - touchCurrentPos.X;
            double y = _touchStartPos.Y - touchCurrentPos.Y;

            FilePaneListViewItem item = TouchItemRecord;

            if (Math.Abs(y) > Math.Abs(x) && this.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible && item != null)
            {
                this.DoScroll(touchCurrentPos, e);
                return true;
            }
            else if (PageViewModel != null && _expandingMode && Math.Abs(x) > Math.Abs(y))
            {
                PageViewModel.ExpandFilePaneExecuteAction(x > 0);
                _expandingMode = true;
                return true;
            }
            else if (Math.Abs(x) > Math.Abs(y) && item != null)
            {
                // The touched row becomes the only selection unless it was already selected; the
                // whole selection is then dragged.
                if (!item.IsSelected)
                {
                    UnselectAll();
                    item.IsSelected = true;
                }
                this.DoDragDrop();
                return true;
            }

            return false;
        }

        protected virtual void DoDragDrop()
        {
            DoDragDropInternal();
        }

        /// <summary>
        /// Hands the event back to the base ListView handlers so its own stylus scrolling runs,
        /// using the system-gesture path when the event is a system gesture.
        /// </summary>
        protected virtual void DoScroll(Point touchCurrentPos, StylusEventArgs e)
        {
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
        /// Subclasses narrow this to their own view model type; a null value disables pane
        /// expansion.
        /// </summary>
        protected virtual FilePaneViewModelBase PageViewModel
        {
            get
            {
                FilePaneViewModelBase viewModel = this.DataContext as FilePaneViewModelBase;
                return viewModel;
            }
        }

        protected override void OnStylusLeave(StylusEventArgs e)
        {
            base.OnStylusLeave(e);
            TouchItemRecord = null;
            if (e.StylusDevice.Captured == e.OriginalSource)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
            }
        }

        /// <summary>
        /// Scrolls by whole items. Example: a recorded offset of 3, a yOffset of 100 and a row
        /// height of 25 give 3 + 4 = 7. The last start index is the item count minus the visible
        /// rows, e.g. 50 - (250 / 25) = 40. Overshoot past either end is sent to panning feedback
        /// in pixels, while the scroll offset is passed on unclamped.
        /// </summary>
        void ScrollToItem(double yOffset, bool inInertia)
        {
            int currentOffsetItemCount = (int)(_scrollOffsetItemRecord + yOffset / ListBoxItemHeight);

            int lastOffsetItemCount = this.Items.Count - (int)(ScrollViewer.ActualHeight / ListBoxItemHeight);

            double feedBackOffset;
            // Top overshoot example: a recorded offset of 1, a yOffset of -60 and a row height of
            // 25 give (int)(-1.4) = -1, so feedback = -(-60 + 25) = 35.
            if (currentOffsetItemCount <= 0 && yOffset < 0)
            {
                feedBackOffset = -(yOffset + _scrollOffsetItemRecord * ListBoxItemHeight);
            }
            else if (currentOffsetItemCount >= lastOffsetItemCount)
            {
                // Bottom overshoot example: a recorded offset of 38 and a yOffset of 100 give 42 ≥
                // 40, so feedback = (40 - 38) * 25 - 100 = -50.
                feedBackOffset = (lastOffsetItemCount - _scrollOffsetItemRecord) * ListBoxItemHeight - yOffset;
            }
            else
            {
                feedBackOffset = 0;
            }

            NativeMethods.UpdatePanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, 0, (long)feedBackOffset, inInertia);
            // The offset is given in items, the unit a ScrollViewer uses when it scrolls by item.
            ScrollViewer.ScrollToVerticalOffset(currentOffsetItemCount);
        }

        double ListBoxItemHeight
        {
            get
            {
                if (_listBoxItemHeight == null)
                {
                    // Measured from the container at the recorded scroll index and cached for all
                    // later gestures, so every row is treated as this height.
                    _listBoxItemHeight = (this.ItemContainerGenerator.ContainerFromIndex((int)_scrollOffsetItemRecord) as ListBoxItem).ActualHeight;
                }

                return _listBoxItemHeight.Value;
            }
        }

        /// <summary>
        /// Found once in the visual tree below this control and cached; RootPaneListView overrides
        /// it to search upward.
        /// </summary>
        protected virtual ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    _scrollViewer = this.FindVisualChild<ScrollViewer>();
                }
                return _scrollViewer;
            }
        }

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

        #region IDragSource Members


        /// <summary>
        /// Explicit implementation that exposes the control's own Dispatcher to the drag helpers.
        /// </summary>
        Dispatcher IWPFDragSource.Dispatcher
        {
            get { return this.Dispatcher; }
        }

        #endregion
    }
}
