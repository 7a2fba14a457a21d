/*
 * A ListView base for the picker's file panes that drags the selected entries out through the
 * shell and turns touch input into scrolling, pane expansion or drags. On a drag,
 * DoDragDropInternal waits for the subclass's preparation, builds a DownloadList, creates a
 * temporary folder and a data object, and runs the drag. It then deletes, filters or refreshes the
 * source through the callbacks given to Init. Touch down, move and up go to the manipulation
 * processor; when that completes, the inertia processor gets the finger's velocity and a timer
 * pumps it until it completes too. The stylus handlers share the start position, the start time
 * and the mode flags, and DoGesture uses them to choose between scroll, expand and drag.
 * FilePaneListView binds the abstract hooks to the view models in DataContext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System.Threading.Tasks;
using MANIPULATION_PROCESSOR_MANIPULATIONS = CloudStoragePicker.V220.WPFUI.MANIPULATION_PROCESSOR_MANIPULATIONS;
using IManipulationProcessor = CloudStoragePicker.V220.WPFUI.IManipulationProcessor;
using IInertiaProcessor = CloudStoragePicker.V220.WPFUI.IInertiaProcessor;
using ManipulationProcessorClass = CloudStoragePicker.V220.WPFUI.ManipulationProcessorClass;
using InertiaProcessorClass = CloudStoragePicker.V220.WPFUI.InertiaProcessorClass;
using FilePaneListViewItem = CloudStoragePicker.V230.WPFUI.FilePaneListViewItem;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// This version's list view base, its model left to FilePaneListView below; V230's lists stand
    /// on it too, their rows are V230's FilePaneListViewItem.
    /// Base list pane for the picker. Touch input goes through the manipulation and inertia
    /// processors when they can be created, and a horizontal move on an item starts a drag of the
    /// selection.
    /// </summary>
    public abstract class FilePaneListViewCore : ListView
    {
        /// <summary>
        /// Edge length in pixels of each shell image requested when the drag image is built.
        /// </summary>
        public const int DragImageSize = 96;
        /// <summary>
        /// Horizontal speed in pixels per millisecond above which a touch move sets expanding mode;
        /// for example, 30 px in 400 ms gives 0.075, which sets it.
        /// </summary>
        public const double SpeedOfFlickExpand = 0.05;

        /// <summary>
        /// Callbacks stored by Init; each is tested for null before use, so a pane that never calls
        /// Init skips the refresh or delete after a drag.
        /// </summary>
        Action _refreshContents;
        DownloadList _downloadList;
        /// <summary>
        /// Set by OnQueryContinueDrag when the button is released without Escape, and cleared just
        /// before each drag starts.
        /// </summary>
        bool _dropped;
        Action _deleteContents;
        Action<string[], string[]> _filterDelete;

        /// <summary>
        /// Both processors stay null when the Win7 feature is off or creation fails; the stylus
        /// handlers test _mp before calling into them.
        /// </summary>
        protected IManipulationProcessor _mp = null;
        protected IInertiaProcessor _ip = null;
        /// <summary>
        /// Pumps the inertia processor while a flick coasts; whether it is running is what tells an
        /// ended inertia phase from an ended finger manipulation.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer _timer = null;
        protected ScrollViewer _scrollViewer = null;
        /// <summary>
        /// _scrollingMode routes manipulation deltas into scrolling, _expandingMode marks a fast
        /// horizontal move that may resize the pane, and _isHandled keeps DoGesture from running
        /// until it is cleared.
        /// </summary>
        protected bool _scrollingMode = false;
        protected bool _expandingMode = false;
        protected bool _isHandled = false;
        /// <summary>
        /// The touch start point relative to the scroll viewer, its tick count, and the vertical
        /// offset at that moment, which ScrollToItem treats as an item index.
        /// </summary>
        protected System.Windows.Point _touchStartPos;
        protected int _touchStartTime = 0;
        protected double _scrollOffsetItemRecord;

        /// <summary>
        /// Height of one row, measured on first use and cached.
        /// </summary>
        private double? _listBoxItemHeight = null;
        private FilePaneListViewItem _touchItemRecord = null;

        public abstract DownloadList CreateDownloadListForSelectedEntries();

        private WPFDataObject _dataObject;
        public WPFDataObject DragDataObject
        {
            get { return _dataObject; }
        }

        public DownloadList DragItems
        {
            get { return _downloadList; }
        }

        public bool Dropped
        {
            get { return _dropped; }
        }

        public bool NeedFireSelectedChangedEvent { get; set; }

        /// <summary>
        /// Stores the callbacks used after a drag ends: refresh when a move changed the source,
        /// delete when the source must drop the moved entries, and filtered delete when the data
        /// object reports include or exclude filters.
        /// </summary>
        public void Init(Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete)
        {
            _refreshContents = refreshContents;
            _deleteContents = deleteContents;
            _filterDelete = filterDelete;

            NeedFireSelectedChangedEvent = true;
        }

        /// <summary>
        /// Copies SelectedItems into a new array in the order of the selection collection, so
        /// callers hold a snapshot rather than the live collection.
        /// </summary>
        public object[] GetSelectedEntries()
        {
            object[] selectedColletion = new object[SelectedItems.Count];
            SelectedItems.CopyTo(selectedColletion, 0);
            return selectedColletion;
        }

        /// <summary>
        /// Each row container is created as a FilePaneListViewItem that is given this list.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FilePaneListViewItem(this);
        }

        /// <summary>
        /// A drop is about to happen when Escape was not pressed and the left button is no longer
        /// down; that is recorded in Dropped.
        /// </summary>
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            if (!e.EscapePressed && (e.KeyStates & DragDropKeyStates.LeftMouseButton) == 0)
            {
                _dropped = true;
            }

            base.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Runs a whole drag of the selection and returns true when the target reports any
        /// performed effect, meaning the pane should refresh. It returns false when preparation
        /// throws, and also when the selection yields no download items, in which case no temporary
        /// folder is made.
        /// </summary>
        internal bool DoDragDropInternal()
        {
            try
            {
                // Blocks on the subclass's preparation; any exception from it ends the method
                // before anything is created.
                PrepareDragDrop().WaitWithMsgPump();
            }
            catch
            {
                return false;
            }

            DownloadList downloadList = CreateDownloadListForSelectedEntries();
            bool needRefreshContents = false;

            if (downloadList.Count > 0)
            {
                HwndSource hwndSource = (HwndSource)PresentationSource.FromDependencyObject(this);

                // A new, randomly named folder under the user temp path goes to the data object;
                // it is deleted after the drag unless the target takes over its temporary items.
                string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(tempPath);

                _downloadList = downloadList;
                WPFDataObject dataObject = _dataObject = CreateDragDataObject(hwndSource.Handle, tempPath);

                try
                {
                    // Copy is always offered. Move is added when the first entry, checked as a
                    // file or as a folder member, allows moving, so the first entry decides for
                    // the whole selection.
                    DragDropEffects effect = DragDropEffects.Copy;
                    if (CloudFileExtension.GetCapability(downloadList[0].entry, downloadList[0].entry is ICloudFile ? EntryCapability.CanMemberMove : EntryCapability.CanFolderMemberMove))
                    {
                        effect |= DragDropEffects.Move;
                    }

                    // Cleared here so that Dropped reflects only this drag.
                    _dropped = false;

                    InitDragSourceHelper(downloadList);

                    if ((downloadList[0].PickerType == PickerType.FileSave))
                    {
                        //for save dialog, only copy operation support
                        WpfDragDropHelper.SetPerferredEffect(_dataObject, DragDropEffects.Copy);
                    }

                    DragDropEffects effectDone = DragDropEffects.None;
                    try
                    {
                        // DragDrop.DoDragDrop does not return until the drop or cancel, and its
                        // result becomes effectDone.
                        effectDone = DragDrop.DoDragDrop(this, _dataObject, effect);
                    }
                    catch (Exception ex)
                    {
                        bool isDropping = false;
                        // A COM error with this code and the in-progress message is tolerated, and
                        // the method carries on to the result handling; any other error deletes
                        // the temporary folder and rethrows.
                        if (ex is System.Runtime.InteropServices.COMException)
                        {
                            COMException ce = ex as COMException;
                            if ((ce.ErrorCode == -2147467259
                                && ce.Message.ToString().Contains("A drag operation is already in progress")))
                            {
                                isDropping = true;
                            }
                        }

                        if (!isDropping)
                        {
                            Directory.Delete(tempPath, true);
                            throw ex;
                        }
                    }//catch

                    // After the drag, effectDone is what DoDragDrop returned and actualEffect is
                    // what the target recorded in the data object; needRefreshContents is true
                    // whenever actualEffect is not None.
                    if (_dataObject != null)
                    {
                        if (!_dataObject.TargetManageTempItems)
                        {
                            Directory.Delete(tempPath, true);
                        }

                        string[] includeFilter = _dataObject.IncludeFilter;
                        string[] excludeFilter = _dataObject.ExcludeFilter;

                        DragDropEffects actualEffect = WpfDragDropHelper.CheckPerformedEffect(_dataObject);
                        needRefreshContents = actualEffect != DragDropEffects.None;
                        // A move reported by DoDragDrop that the target did not confirm leaves the
                        // source to delete the moved entries itself. It filters by the include and
                        // exclude lists when the data object carries either, and otherwise deletes
                        // everything through the delete callback.
                        if (effectDone == DragDropEffects.Move && actualEffect != DragDropEffects.Move)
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
                        else if (downloadList[0].PickerType == PickerType.FileSave &&
                                 effectDone == DragDropEffects.None &&
                                 actualEffect == DragDropEffects.Move &&
                                 !WpfDragDropHelper.CheckInternalDrop(_dataObject))
                        {
                            // For the save picker, a drag that DoDragDrop reports as None but that
                            // the target marks as a performed Move outside this picker also
                            // deletes the source entries.
                            if (_deleteContents != null)
                            {
                                _deleteContents();
                            }
                        }
                        else
                        {
                            // In every other case, a move seen in either effect refreshes the
                            // pane, unless the drop landed inside this picker.
                            if (_refreshContents != null && (actualEffect == DragDropEffects.Move || effectDone == DragDropEffects.Move))
                            {
                                if (!WpfDragDropHelper.CheckInternalDrop(_dataObject))
                                {
                                    _refreshContents();
                                }
                            }
                        }
                    }//if
                }//try
                finally
                {
                    // The local reference is disposed, so the object made for this drag is
                    // released even if the field has changed; the field is cleared only when the
                    // method finishes without throwing.
                    if (dataObject != null)
                    {
                        dataObject.Dispose();
                    }
                }
                _dataObject = null;
            }// if

            return needRefreshContents;
        }

        //do not keep reference IShellItem, it will make blocking situation
        private void InitDragSourceHelper(DownloadList downloadList)
        {
            // Takes shell images of at most the first four entries, as icons for folders and as
            // resized thumbnails for other entries; only GetImage calls that return zero add a
            // bitmap. The full entry count is still passed when the images are combined, so ten
            // entries give four images together with a count of ten.
            List<IntPtr> bitmaps = new List<IntPtr>();
            for (int i = 0; i < Math.Min(4, downloadList.Count); i++)
            {
                bool isFolder;
                object tempItem = downloadList[i].entry.GetShellItem(out isFolder);
                if (tempItem != null)
                {
                    IntPtr bmp;
                    SIIGBF flag = isFolder ? SIIGBF.SIIGBF_ICONONLY : SIIGBF.SIIGBF_RESIZETOFIT;
                    if ((tempItem as IShellItemImageFactory).GetImage(new SIZE(DragImageSize, DragImageSize), flag, out bmp) == 0)
                    {
                        bitmaps.Add(bmp);
                    }
                }
            }
            _dataObject.Image = UIUtils.CombineDragImage(bitmaps, DragImageSize, DragImageSize, downloadList.Count);
            WpfDragDropHelper.InitDrag(_dataObject, this);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The processors are created only on the Win7 feature path; a creation failure is
            // swallowed and leaves them null, so the processor-driven handling is skipped.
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
                // Deltas from the manipulation processor come from the finger and pass inInertia
                // as false; deltas from the inertia processor pass true, which reaches the panning
                // feedback. Only vertical translation is enabled for the finger.
                _mp.ManipulationDelta += (arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12) => OnManipulationDelta(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, false);
                _mp.ManipulationCompleted += OnManipulationCompleted;
                _mp.put_SupportedManipulations(MANIPULATION_PROCESSOR_MANIPULATIONS.MANIPULATION_TRANSLATE_Y);

                _ip.ManipulationDelta += (arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12) => OnManipulationDelta(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12, true);
                _ip.ManipulationCompleted += OnManipulationCompleted;
                _ip.put_DesiredDeceleration(0.002f);

                // A 10 ms timer at Input priority calls Process on the inertia processor; it
                // exists only when both processors were created.
                _timer = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.Input);
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                _timer.Tick += new EventHandler(OnTimerTick);
            }
        }

        void OnTimerTick(object sender, EventArgs e)
        {
            _ip.Process();
        }

        /// <summary>
        /// Scrolls only while _scrollingMode is set. The offset is the start Y minus the current Y,
        /// so moving the finger up gives a positive offset and scrolls further down the list.
        /// </summary>
        void OnManipulationDelta(float x, float y,
            float translationDeltaX, float translationDeltaY, float scaleDelta,
            float expansionDelta, float rotationDelta, float cumulativeTranslationX,
            float cumulativeTranslationY, float cumulativeScale,
            float cumulativeExpansion, float cumulativeRotation, bool inInertia
            )
        {
            if (_scrollingMode)
            {
                ScrollToItem(_touchStartPos.Y - y, inInertia);
            }
        }

        /// <summary>
        /// Runs twice for a flick while scrolling. First, the manipulation processor calls it when
        /// the finger lifts with the timer stopped, and it seeds inertia with the finger's velocity
        /// and origin and starts the timer. Then the inertia processor calls it with the timer
        /// running, and it ends scrolling and the panning feedback.
        /// </summary>
        void OnManipulationCompleted(float x, float y, float cumulativeTranslationX,
                float cumulativeTranslationY, float cumulativeScale,
                float cumulativeExpansion, float cumulativeRotation)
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
        }

        /// <summary>
        /// Starts a new touch by recording position, time and scroll offset, clearing both modes,
        /// and setting _isHandled so that DoGesture stays off until the flag is cleared, as
        /// RootPaneListView's gesture handling does. A touch that lands during an inertia coast
        /// stops the coast and its panning feedback.
        /// </summary>
        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            base.OnStylusButtonDown(e);
            if (_mp != null)
            {
                System.Windows.Point touchPoint = e.GetPosition(ScrollViewer);
                _touchStartTime = Environment.TickCount;
                _touchStartPos = touchPoint;
                _scrollingMode = false;
                _expandingMode = false;
                _isHandled = true;
                _scrollOffsetItemRecord = ScrollViewer.VerticalOffset;

                _mp.ProcessDown(e.StylusDevice.Id, (float)touchPoint.X, (float)touchPoint.Y);
                if (_timer.IsEnabled)
                {
                    _timer.Stop();
                    NativeMethods.EndPanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, false);
                }
            }
        }

        /// <summary>
        /// Ends the touch in the manipulation processor, forgets the touched row, and releases
        /// stylus capture if the event source holds it.
        /// </summary>
        protected override void OnStylusButtonUp(StylusButtonEventArgs e)
        {
            base.OnStylusButtonUp(e);
            if (_mp != null)
            {
                System.Windows.Point touchPoint = e.GetPosition(ScrollViewer);
                _mp.ProcessUp(e.StylusDevice.Id, (float)touchPoint.X, (float)touchPoint.Y);

                TouchItemRecord = null;
                if (e.StylusDevice.Captured == e.OriginalSource)
                {
                    e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
                }
            }
        }

        protected override void OnStylusMove(StylusEventArgs e)
        {
            System.Windows.Point touchCurrentPos = e.GetPosition(ScrollViewer);
            // When processors exist, no row is recorded and no scrolling is under way, each move
            // is fed to the manipulation processor and marked handled; exceptions from the
            // processor are ignored.
            if (_mp != null && TouchItemRecord == null && !_scrollingMode)
            {
                e.Handled = true;

                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)touchCurrentPos.X, (float)touchCurrentPos.Y);
                }
                catch { }

                return;
            }
            // Otherwise the move's speed is measured from the touch start; an elapsed time of zero
            // skips both checks.
            int dt = Environment.TickCount - _touchStartTime;
            double dx = Math.Abs(touchCurrentPos.X - _touchStartPos.X);
            if (dt != 0 && dx / (double)dt > SpeedOfFlickExpand)
            {
                _expandingMode = true;
            }

            // Once DoGesture acts, _isHandled stays true, so it runs at most once until the flag
            // is cleared again.
            if (dt != 0 && !_isHandled)
            {
                if (DoGesture(touchCurrentPos, e))
                {
                    _isHandled = true;
                    e.Handled = true;
                    return;
                }
            }

            base.OnStylusMove(e);
        }

        /// <summary>
        /// Deltas are start minus current, so a leftward move gives a positive deltaX. Vertical
        /// moves over a touched row scroll only when the vertical bar is visible. A horizontal move
        /// in expanding mode tries the pane first, and otherwise a horizontal move on a row drags.
        /// For example, (100,50) to (60,55) gives deltaX 40 and deltaY -5, which is horizontal, so
        /// expanding mode calls ExpandFilePane(true).
        /// </summary>
        bool DoGesture(System.Windows.Point touchCurrentPos, StylusEventArgs e)
        {
            double deltaX = _touchStartPos.X - touchCurrentPos.X;
            double deltaY = _touchStartPos.Y - touchCurrentPos.Y;
            var item = TouchItemRecord;
            if (Math.Abs(deltaY) > Math.Abs(deltaX)
                && ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                && item != null)
            {
                DoScroll(touchCurrentPos, e);
                return true;
            }

            else if (_expandingMode && Math.Abs(deltaX) > Math.Abs(deltaY) && ExpandFilePane(deltaX > 0))
            {
                // ExpandFilePane is called inside the condition, so the pane changes only after
                // the earlier tests pass; if it returns false, the drag branch below is tried.
                _expandingMode = true;
                return true;
            }
            else if (Math.Abs(deltaX) > Math.Abs(deltaY) && item != null)
            {
                // An unselected row replaces the whole selection, while a row that is already
                // selected drags the existing multi-selection.
                if (!item.IsSelected)
                {
                    UnselectAll();
                    item.IsSelected = true;
                }
                DoDragDrop();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overridable entry point for a drag started by touch; the result of DoDragDropInternal is
        /// discarded here.
        /// </summary>
        protected virtual void DoDragDrop()
        {
            DoDragDropInternal();
        }

        /// <summary>
        /// Passes the event to the base ListView's system-gesture handling.
        /// </summary>
        protected virtual void DoScroll(System.Windows.Point touchCurrentPos, StylusEventArgs e)
        {
            base.OnStylusSystemGesture(e as StylusSystemGestureEventArgs);
        }

        /// <summary>
        /// The page's preparation of the selection before a drag out.
        /// </summary>
        protected abstract Task PrepareDragDrop();

        protected abstract WPFDataObject CreateDragDataObject(IntPtr owner, string tempPath);

        /// <summary>
        /// Widens (or narrows) the pane through the page; false when there is no page.
        /// </summary>
        protected abstract bool ExpandFilePane(bool expand);

        /// <summary>
        /// Whether the selected row's name is being edited (a mouse drag on a row starts only when
        /// it is not); null where this list's rows start no mouse drag.
        /// </summary>
        internal virtual bool? SelectedItemEditing
        {
            get { return null; }
        }

        /// <summary>
        /// Leaving the list clears the touched row and releases capture as a stylus up does, but
        /// the manipulation processor is not told.
        /// </summary>
        protected override void OnStylusLeave(StylusEventArgs e)
        {
            base.OnStylusLeave(e);

            TouchItemRecord = null;
            if (e.StylusDevice.Captured == e.OriginalSource)
            {
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
            }
        }

        private void ScrollToItem(double yOffset, bool inInertia)
        {
            // Converts a pixel offset into a target item as the record plus the offset divided by
            // the row height, truncated. For example, a row height of 20, a record of 5 and an
            // offset of 50 give 7. A 200-pixel viewport shows 10 rows, so 30 items give an itemMax
            // of 20.
            int itemToScroll = (int)(_scrollOffsetItemRecord + yOffset / ListBoxItemHeight);
            int itemMax = Items.Count - (int)(ScrollViewer.ActualHeight / ListBoxItemHeight);
            double adjustment;
            // Past the top, the overshoot in pixels is how far the move goes beyond the first row;
            // a record of 1 and an offset of -50 give itemToScroll -1 and an adjustment of 30.
            // Past itemMax, it is the distance beyond the last full page. The adjustment becomes
            // the vertical panning feedback before the scroll.
            if (itemToScroll <= 0 && yOffset < 0)
            {
                adjustment = -(yOffset + (_scrollOffsetItemRecord * ListBoxItemHeight));

            }
            else if (itemToScroll >= itemMax)
            {
                adjustment = (itemMax - _scrollOffsetItemRecord) * ListBoxItemHeight - yOffset;
            }
            else
            {
                adjustment = 0;
            }

            NativeMethods.UpdatePanningFeedback(((HwndSource)PresentationSource.FromVisual(this)).Handle, 0, (long)adjustment, inInertia);

            // The truncated item index is passed directly as the vertical offset, in the same unit
            // that _scrollOffsetItemRecord was read in.
            ScrollViewer.ScrollToVerticalOffset(itemToScroll);
        }

        #region Properties
        double ListBoxItemHeight
        {
            get
            {
                // Measured once from the container at the recorded start index and never reset, so
                // every row is taken to have that height.
                if (_listBoxItemHeight == null)
                {
                    _listBoxItemHeight = (ItemContainerGenerator.ContainerFromIndex((int)_scrollOffsetItemRecord) as ListBoxItem).ActualHeight;
                }
                return _listBoxItemHeight.Value;
            }
        }

        protected virtual ScrollViewer ScrollViewer
        {
            get
            {
                // Found once by searching this list's visual children, then cached; subclasses may
                // look elsewhere.
                if (_scrollViewer == null)
                {
                    _scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this);
                }
                return _scrollViewer;
            }
        }

        /// <summary>
        /// The row a touch began on, cleared on stylus up and on leave. Scroll and drag gestures
        /// need it to be set, and while it is set, moves bypass the manipulation processor.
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
    }

    /// <summary>
    /// Binds the drag hooks to DataContext: the folder shown is the drag parent, preparation goes
    /// through the cloud view model, and each data object is created with this list as its drag
    /// source.
    /// </summary>
    public abstract class FilePaneListView : FilePaneListViewCore, IWPFDragSource
    {
        public WpfCloudFolder DragItemsParent => DataContext as WpfCloudFolder;
        protected virtual FilePaneViewModelBase PageViewModel => DataContext as FilePaneViewModelBase;
        /// <summary>
        /// When PageViewModel is not a FilePaneCloudViewModel, this call throws, and
        /// DoDragDropInternal catches that and returns false without dragging.
        /// </summary>
        protected override Task PrepareDragDrop() => (PageViewModel as FilePaneCloudViewModel).PrepareDragDrop();
        protected override WPFDataObject CreateDragDataObject(IntPtr owner, string tempPath) => new WPFDataObject(owner, tempPath, this);
        /// <summary>
        /// Returns whether a page view model exists, and asks it to expand or narrow only in that
        /// case.
        /// </summary>
        protected override bool ExpandFilePane(bool expand)
        {
            var page = PageViewModel;
            if (page != null)
                page.ExpandFilePaneExecuteAction(expand);
            return page != null;
        }
        /// <summary>
        /// Exposes the control's own dispatcher through the drag-source interface.
        /// </summary>
        Dispatcher IWPFDragSource.Dispatcher => Dispatcher;
    }
}
