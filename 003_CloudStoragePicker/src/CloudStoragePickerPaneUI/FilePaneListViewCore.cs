using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using CloudStoragePicker;
using CloudStorageService;
using DragHelper = CloudStoragePicker.V230.WPFUI.WpfDragDropHelper;
using IInertiaProcessor = CloudStoragePicker.V215.WPFUI.IInertiaProcessor;
using IManipulationProcessor = CloudStoragePicker.V215.WPFUI.IManipulationProcessor;
using InertiaProcessorClass = CloudStoragePicker.V215.WPFUI.InertiaProcessorClass;
using ManipulationProcessorClass = CloudStoragePicker.V215.WPFUI.ManipulationProcessorClass;
using MANIPULATION_PROCESSOR_MANIPULATIONS = CloudStoragePicker.V215.WPFUI.MANIPULATION_PROCESSOR_MANIPULATIONS;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the V250/V260 file pane lists (recent archives, pins, a folder's files): a drag
    /// source for the selected entries (files for any target, the list itself for a target in this
    /// process) and pen/touch handling: vertical moves scroll with inertia, a sideways flick
    /// expands or restores the pane, a sideways move on an item drags it. Each version's
    /// FilePaneListView adds its host callback, page view model and drag source members.
    /// </summary>
    public abstract class FilePaneListViewCore : ListView
    {
        public const int DragImageSize = 96;

        /// <summary>
        /// Horizontal speed (pixels per millisecond) above which a pen move is a flick that
        /// expands or restores the pane.
        /// </summary>
        public const double SpeedOfFlickExpand = 0.05;

        private Action _refreshContents;
        private Action _deleteContents;
        private Action<string[], string[]> _filterDelete;
        private DownloadList _downloadList;
        private bool _dropped;
        private double? _itemHeight;

        protected IManipulationProcessor _mp;
        protected IInertiaProcessor _ip;
        protected DispatcherTimer _timer;
        protected ScrollViewer _scrollViewer;
        protected bool _scrollingMode;
        protected bool _expandingMode;
        protected bool _isHandled;
        protected Point _touchStartPos;
        protected int _touchStartTime;
        protected double _scrollOffsetItemRecord;

        public abstract DownloadList CreateDownloadListForSelectedEntries(bool sharedFileLoadRealFullPath = false);

        /// <summary>
        /// The entries of the running drag (null when none runs).
        /// </summary>
        public DownloadList DragItems
        {
            get { return _downloadList; }
        }

        /// <summary>
        /// Whether the user let go of the running drag (Escape not pressed).
        /// </summary>
        public bool Dropped
        {
            get { return _dropped; }
        }

        public WPFDataObject DragDataObject { get; private set; }

        public bool NeedFireSelectedChangedEvent { get; set; }

        internal FilePaneListViewItem TouchItemRecord { get; set; }

        /// <summary>
        /// What the list does after its items were dragged away: refresh, delete them (a move
        /// the target left to the source), or delete those the target's filters name.
        /// </summary>
        protected void Init(Action refreshContents, Action deleteContents, Action<string[], string[]> filterDelete)
        {
            _refreshContents = refreshContents;
            _deleteContents = deleteContents;
            _filterDelete = filterDelete;
            NeedFireSelectedChangedEvent = true;
        }

        public object[] GetSelectedEntries()
        {
            var entries = new object[SelectedItems.Count];
            SelectedItems.CopyTo(entries, 0);
            return entries;
        }

        /// <summary>
        /// Makes ready what a drag of the selection needs (the cloud page loads its entries); a
        /// failure cancels the drag.
        /// </summary>
        protected virtual Task PrepareDragDrop()
        {
            return Task.Factory.CompletedTask();
        }

        protected abstract void ExpandFilePane(bool expand);

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FilePaneListViewItem(this);
        }

        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            if (!e.EscapePressed && (e.KeyStates & DragDropKeyStates.LeftMouseButton) == 0)
                _dropped = true;
            base.OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Drags the selection out (copy, and move when its first entry can be moved); true when
        /// a target in this process performed the drop. The files are downloaded into a drag's
        /// own temporary folder, removed afterwards unless the target took them over.
        /// </summary>
        internal bool DoDragDropInternal()
        {
            try
            {
                PrepareDragDrop().WaitWithMsgPump();
            }
            catch (Exception)
            {
                return false;
            }
            DownloadList list = CreateDownloadListForSelectedEntries();
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (list.Count == 0 || source == null)
                return false;
            string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempFolder);
            _downloadList = list;
            var allowed = DragDropEffects.Copy;
            if (list[0].entry.GetCapability(list[0].entry is ICloudFile ? EntryCapability.MoveFile : EntryCapability.MoveFolder))
                allowed |= DragDropEffects.Move;
            DragDropEffects effect, performed;
            bool internalDrop;
            string[] include, exclude;
            using (var dataObject = DragDataObject = new WPFDataObject(source.Handle, tempFolder, this))
            {
                _dropped = false;
                SetDragImage(source.Handle, dataObject, list);
                if (list[0].PickerType == PickerType.Shared)
                    DragHelper.SetPerferredEffect(dataObject, DragDropEffects.Copy);
                effect = DragDrop.DoDragDrop(this, dataObject, allowed);
                if (!dataObject.TargetManageTempItems)
                    Directory.Delete(tempFolder, true);
                performed = DragHelper.CheckPerformedEffect(dataObject);
                internalDrop = DragHelper.CheckInternalDrop(dataObject);
                include = dataObject.IncludeFilter;
                exclude = dataObject.ExcludeFilter;
            }
            DragDataObject = null;
            // A move the target left to the source (or, from a shared place, an optimized move
            // outside this program) deletes the sources; a move done by the target refreshes.
            bool sourceDeletes = (effect == DragDropEffects.Move && performed != DragDropEffects.Move)
                || (list[0].PickerType == PickerType.Shared && effect == DragDropEffects.None && performed == DragDropEffects.Move && !internalDrop);
            if (sourceDeletes && _filterDelete != null && (include != null || exclude != null))
                _filterDelete(include, exclude);
            else if (sourceDeletes && _deleteContents != null)
                _deleteContents();
            else if (!sourceDeletes && _refreshContents != null && (performed == DragDropEffects.Move || effect == DragDropEffects.Move) && !internalDrop)
                _refreshContents();
            return performed != DragDropEffects.None;
        }

        /// <summary>
        /// The shell's drag image: up to four of the entries' thumbnails (icons for entries below
        /// the top layer), with the number of all.
        /// </summary>
        private static void SetDragImage(IntPtr window, WPFDataObject dataObject, DownloadList list)
        {
            var images = new List<IntPtr>();
            for (int i = 0; i < Math.Min(4, list.Count); i++)
            {
                bool iconOnly;
                var item = list[i].entry.GetShellItem(out iconOnly) as IShellItemImageFactory;
                IntPtr image;
                if (item != null && item.GetImage(new SIZE(DragImageSize, DragImageSize), iconOnly ? SIIGBF.SIIGBF_ICONONLY : SIIGBF.SIIGBF_RESIZETOFIT, out image) == 0)
                    images.Add(image);
            }
            dataObject.Image = UIUtils.CombineDragImage(images, DragImageSize, DragImageSize, list.Count);
            var offset = new NativeMethods.POINT();
            ((NativeMethods.IDragSourceHelper)new NativeMethods.DragDropHelper()).InitializeFromWindow(window, ref offset, dataObject);
        }

        /// <summary>
        /// Touch scrolling needs the Windows Touch processors (Windows 7 on); without them the pen
        /// is left to the list.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (!UIFeature.Win7Feature)
                return;
            try
            {
                _mp = new ManipulationProcessorClass();
                _ip = new InertiaProcessorClass();
            }
            catch (Exception)
            {
                _mp = null;
                return;
            }
            _mp.ManipulationDelta += (x, y, dx, dy, scale, expansion, rotation, cx, cy, cscale, cexpansion, crotation) => OnManipulationDelta(y, false);
            _mp.ManipulationCompleted += OnManipulationCompleted;
            _mp.SupportedManipulations = MANIPULATION_PROCESSOR_MANIPULATIONS.MANIPULATION_TRANSLATE_Y;
            _ip.ManipulationDelta += (x, y, dx, dy, scale, expansion, rotation, cx, cy, cscale, cexpansion, crotation) => OnManipulationDelta(y, true);
            _ip.ManipulationCompleted += OnManipulationCompleted;
            _ip.DesiredDeceleration = 0.002f;
            _timer = new DispatcherTimer(DispatcherPriority.Input) { Interval = TimeSpan.FromMilliseconds(10) };
            _timer.Tick += (sender, args) => _ip.Process();
        }

        private void OnManipulationDelta(float y, bool inInertia)
        {
            if (!_scrollingMode)
                return;
            // The offset is counted in items from the one on top when the touch began; a pull past
            // either end goes to the window's panning feedback instead.
            double pull = _touchStartPos.Y - y;
            int toItem = (int)(_scrollOffsetItemRecord + pull / ItemHeight);
            int lastTop = Items.Count - (int)(ScrollViewer.ActualHeight / ItemHeight);
            double overPan = 0;
            if (toItem <= 0 && pull < 0)
                overPan = -(pull + _scrollOffsetItemRecord * ItemHeight);
            else if (toItem >= lastTop)
                overPan = (lastTop - _scrollOffsetItemRecord) * ItemHeight - pull;
            NativeMethods.UpdatePanningFeedback(WindowHandle, 0, (long)overPan, inInertia);
            ScrollViewer.ScrollToVerticalOffset(toItem);
        }

        /// <summary>
        /// The end of a touch scroll starts the inertia with the touch's velocity; the end of the
        /// inertia ends the scroll.
        /// </summary>
        private void OnManipulationCompleted(float x, float y, float cx, float cy, float cscale, float cexpansion, float crotation)
        {
            if (!_scrollingMode)
                return;
            if (_timer.IsEnabled)
            {
                StopInertia();
                _scrollingMode = false;
                return;
            }
            _ip.Reset();
            _ip.InitialVelocityX = _mp.GetVelocityX();
            _ip.InitialVelocityY = _mp.GetVelocityY();
            _ip.InitialOriginX = x;
            _ip.InitialOriginY = y;
            _timer.Start();
        }

        private void StopInertia()
        {
            _timer.Stop();
            NativeMethods.EndPanningFeedback(WindowHandle, false);
        }

        private IntPtr WindowHandle
        {
            get
            {
                var source = PresentationSource.FromVisual(this) as HwndSource;
                return source == null ? IntPtr.Zero : source.Handle;
            }
        }

        private double ItemHeight
        {
            get
            {
                if (_itemHeight == null)
                {
                    var item = ItemContainerGenerator.ContainerFromIndex((int)_scrollOffsetItemRecord) as ListBoxItem;
                    _itemHeight = item == null || item.ActualHeight <= 0 ? 1 : item.ActualHeight;
                }
                return _itemHeight.Value;
            }
        }

        protected override void OnStylusButtonDown(StylusButtonEventArgs e)
        {
            base.OnStylusButtonDown(e);
            if (_mp == null)
                return;
            _touchStartPos = e.GetPosition(ScrollViewer);
            _touchStartTime = Environment.TickCount;
            _scrollingMode = _expandingMode = false;
            _isHandled = true;
            _scrollOffsetItemRecord = ScrollViewer.VerticalOffset;
            _mp.ProcessDown(e.StylusDevice.Id, (float)_touchStartPos.X, (float)_touchStartPos.Y);
            if (_timer.IsEnabled)
                StopInertia();
        }

        protected override void OnStylusButtonUp(StylusButtonEventArgs e)
        {
            base.OnStylusButtonUp(e);
            if (_mp == null)
                return;
            Point end = e.GetPosition(ScrollViewer);
            _mp.ProcessUp(e.StylusDevice.Id, (float)end.X, (float)end.Y);
            ReleaseTouch(e);
        }

        protected override void OnStylusLeave(StylusEventArgs e)
        {
            base.OnStylusLeave(e);
            ReleaseTouch(e);
        }

        private void ReleaseTouch(StylusEventArgs e)
        {
            TouchItemRecord = null;
            if (e.StylusDevice.Captured == e.OriginalSource)
                e.StylusDevice.Capture(e.OriginalSource as IInputElement, CaptureMode.None);
        }

        protected override void OnStylusMove(StylusEventArgs e)
        {
            Point current = e.GetPosition(ScrollViewer);
            if (_mp != null && TouchItemRecord == null && !_scrollingMode)
            {
                e.Handled = true;
                try
                {
                    _mp.ProcessMove(e.StylusDevice.Id, (float)current.X, (float)current.Y);
                }
                catch (Exception)
                {
                }
                return;
            }
            int time = Environment.TickCount - _touchStartTime;
            if (time != 0 && Math.Abs(current.X - _touchStartPos.X) / time > SpeedOfFlickExpand)
                _expandingMode = true;
            if (time != 0 && !_isHandled && DoGesture(current, e))
            {
                _isHandled = true;
                e.Handled = true;
                return;
            }
            base.OnStylusMove(e);
        }

        /// <summary>
        /// One gesture a touch: a vertical move over an item scrolls (when the list can), a fast
        /// sideways one expands or restores the pane, a sideways one on an item drags it.
        /// </summary>
        private bool DoGesture(Point current, StylusEventArgs e)
        {
            double dx = _touchStartPos.X - current.X, dy = _touchStartPos.Y - current.Y;
            FilePaneListViewItem item = TouchItemRecord;
            bool sideways = Math.Abs(dx) > Math.Abs(dy);
            if (!sideways && item != null && ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                DoScroll(current, e);
            else if (sideways && _expandingMode)
                ExpandFilePane(dx > 0);
            else if (sideways && item != null)
            {
                if (!item.IsSelected)
                {
                    UnselectAll();
                    item.IsSelected = true;
                }
                DoDragDrop();
            }
            else
                return false;
            return true;
        }

        protected virtual void DoDragDrop()
        {
            DoDragDropInternal();
        }

        protected virtual void DoScroll(Point touchCurrentPos, StylusEventArgs e)
        {
            var gestureArgs = e as StylusSystemGestureEventArgs;
            if (gestureArgs != null)
                base.OnStylusSystemGesture(gestureArgs);
            else
                base.OnStylusMove(e);
        }

        protected virtual ScrollViewer ScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                    _scrollViewer = this.FindVisualChild<ScrollViewer>();
                return _scrollViewer;
            }
        }
    }
}
