/*
 * Code-behind for the main scanner window, which connects the XAML controls to a
 * PIIScannerViewModel created in InitDataContext and serves as the callback target that view model
 * uses. It handles dropped files, navigation between preview pages, zooming the preview, switching
 * between the high-contrast and normal themes, and restoring the window position. Ctrl+wheel and
 * the zoom combo box change scaleTransform, and PreViewScrollViewer_ScrollChanged then uses
 * _lastMousePosition or _lastCenterPosition to keep the same point of the page in view.
 * TurnToNextPage sets page flags that ViewModel_PageUpdateFinishEvent reads to decide where to
 * scroll. When a parent handle is set, the window disables that parent until it closes, takes
 * commands through WM_COPYDATA, and asks the parent about the archive over PipeServer.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Pipes;
using System.Windows.Interop;
using PIIScanner.WPFUI.ViewModel;
using PIIScanner.WPFUI.Controls;
using PIIScanner.Utils;
using PIIScanner.Properties;
using PIIScanner.WPFUI.Utils;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;

namespace PIIScanner
{
    /// <summary>
    /// Interaction logic for PIIScannerView.xaml
    /// </summary>
    public partial class PIIScannerView : Window
    {
        #region private members

        /// <summary>
        /// Windows message id for passing a data block between windows; WndProc handles only this
        /// message and ignores all others.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Maps each zoom option, looked up by ViewZoomInOutComboBox.SelectedIndex, to a scale
        /// factor. InitViewZoomInOutComboBox fills it with Dictionary.Add, which would throw on a
        /// second run because the keys already exist.
        /// </summary>
        private Dictionary<int, double> _zoomInOutDiction = new Dictionary<int, double>();

        /// <summary>
        /// Kept from OnSourceInitialized so the unload step can remove the hook from the same
        /// source.
        /// </summary>
        private HwndSource _source;

        private PIIScannerViewModel _viewModel;

        /// <summary>
        /// factor of sizetoFitXY, used for mouse zoom to calculate zoomlevel
        /// </summary>
        private double _sizeToFitX;
        /// <summary>
        /// Holds a per-axis factor only while CalScaleForFitToSize runs; afterwards both fields
        /// hold the smaller of the two factors.
        /// </summary>
        private double _sizeToFitY;
        
        /// <summary>
        /// cache the last mouse position before the Scale of pdfpreview changed
        /// preserve the status for the mouse position in relative to the preview image
        /// for zooming the preivew image with ctrl + mouse scroll
        /// </summary>
        private Point? _lastMousePosition = null;

        /// <summary>
        /// cache the center position of the preview scrollview before the Scale of pdfpreview changed
        /// preserve the status for the center position in relative to the preview image
        /// for zooming the preivew image with combox
        /// </summary>
        private Point? _lastCenterPosition = null;

        /// <summary>
        /// scroll preview file to bottom after ViewModel_PageUpdateFinishEvent event fired
        ///     if user trun to next page
        /// scroll preview file to top after ViewModel_PageUpdateFinishEvent event fired
        ///     if user trun to previous page
        /// </summary>
        private bool _scrollToBottomAfterUpdate = false;
        /// <summary>
        /// Set by TurnToNextPage and cleared by ViewModel_PageUpdateFinishEvent, so the scroll
        /// position is reset only after a page turn made from this window and not after a page
        /// number typed into CurPageTextBox.
        /// </summary>
        private bool _isPageUpDownChanged = false;

        #endregion

        #region constructors
        public PIIScannerView()
        {
            // Runs before InitializeComponent, so it completes before the XAML content and its
            // resources are created.
            App.InitApp();

            InitializeComponent();

            System.Windows.Application.Current.MainWindow = this;
            // All interop state starts empty. To enable parent mode, a host must call
            // SetParentHandle before the native handle is created, because
            // PIIScannerWindow_SourceInitialized checks ParentHandle only once.
            PipeServer = null;
            WindowHandle = IntPtr.Zero;
            ParentHandle = IntPtr.Zero;

            // Init lastWindow Rect
            LastWindowRect = new Rect(0, 0, 0, 0);

            IsClosing = false;
        }

        #endregion

        #region public properties and methods
        public IntPtr ParentHandle { get; private set; }

        public IntPtr WindowHandle { get; private set; }

        /// <summary>
        /// Parent mode depends only on a nonzero ParentHandle. It changes startup and closing
        /// behavior and decides which branch DoCommandLineOperations takes.
        /// </summary>
        public bool IsCalledByQuavoTor
        {
            get { return ParentHandle != IntPtr.Zero; }
        }

        public bool IsToastTakeAction { get; set; }

        public string ToastScanXml { get; set; }

        /// <summary>
        /// Zero means there is no session; PIIScannerWindow_Closed calls DestroySession only when
        /// the handle is nonzero.
        /// </summary>
        public IntPtr QuavotorSharedServiceHandle { get; set; } = IntPtr.Zero;

        public Rect LastWindowRect
        {
            get;
            set;
        }

        public bool IsClosing
        {
            get;
            private set;
        }

        /// <summary>
        /// Initialize the DataContext after finished loading the View
        /// </summary>
        public void InitDataContext()
        {
            // Handlers below use _viewModel without null checks, and the constructor does not call
            // this method, so it must run before Loaded fires. AdjustPaneCursor is passed in so
            // the view model can lock the ribbon while it is busy.
            _viewModel = new PIIScannerViewModel(this, AdjustPaneCursor);

            _viewModel.Dispatcher = Dispatcher;
            DataContext = _viewModel;

            // Lets the view adjust the scroll position once the view model reports that a page
            // finished loading.
            _viewModel.PreviewPageViewModel.PageUpdateFinishEvent += 
                ViewModel_PageUpdateFinishEvent;
        }
        #endregion

        
        /// <summary>
        /// The host sets this; CheckCurrentArchiveIsReadOnly and RemoveFileFromArchive write a
        /// request to it and then block on reading the reply.
        /// </summary>
        public NamedPipeServerStream PipeServer { set; get; }

        public string ArchiveName { set; get; }

        public List<string> ArchiveFileList { set; get; }


        #region Differences between Windows high contrast theme and normal theme

        private void SetHighContrastTheme()
        {
            // Clears the nested dictionaries of the first merged dictionary so that exactly one
            // theme is active after the Add below. This requires Resources to declare at least one
            // merged dictionary.
            this.Resources.MergedDictionaries[0].MergedDictionaries.Clear();

            if (SystemParameters.HighContrast)
            {
                this.Resources.MergedDictionaries[0].MergedDictionaries.Add(
                            new ResourceDictionary()
                            {
                                Source = new Uri("pack://application:,,,/WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute)
                            }
                        );
            }
            else
            {
                this.Resources.MergedDictionaries[0].MergedDictionaries.Add(
                            new ResourceDictionary()
                            {
                                Source = new Uri("pack://application:,,,/WPFUI/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute)
                            }
                        );
            }
        }

        /// <summary>
        /// Only a HighContrast change reloads the theme. Because SetHighContrastTheme also handles
        /// the off state, turning contrast mode off restores the normal colors.
        /// </summary>
        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                SetHighContrastTheme();
            }
        }
        #endregion

        #region UI Event handle
        private void PIIScannerWindow_SourceInitialized(object sender, EventArgs e)
        {
            // The native handle exists from SourceInitialized onward and is reused for style
            // changes, warning dialogs and the pipe delete request.
            WindowHandle = new WindowInteropHelper(this).Handle;

            if (IsCalledByQuavoTor)
            {
                // Disabling the parent makes this window act modally toward it.
                // PIIScannerWindow_Closed re-enables and refocuses the parent; without that step
                // the parent would stay unresponsive.
                NativeMethods.EnableWindow(ParentHandle, false);
                DisableMinizeButton();
            }
            else
            {
                // Outside parent mode there is no window to return to, so the button is removed
                // from layout.
                ReturnQuavoTorButton.Visibility = Visibility.Collapsed;
            }

            AdjustLocation();
        }

        protected override void
               OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            _source = PresentationSource.FromVisual(this) as HwndSource;
            // Routes this window's native messages through WndProc so WM_COPYDATA sent by another
            // process reaches this code.
            _source.AddHook(new HwndSourceHook(WndProc));
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_COPYDATA:
                    // lParam points to a COPYDATASTRUCT whose lpData is read as a null-terminated
                    // ANSI string, so the sender must send single-byte text.
                    NativeMethods.COPYDATASTRUCT rebootData = (NativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.COPYDATASTRUCT));
                    string message = Marshal.PtrToStringAnsi(rebootData.lpData);
                    // Only exactly two space-separated tokens are accepted. For example,
                    // "/takeaction scan.xml" sets ToastScanXml to "scan.xml"; a path containing a
                    // space splits into more tokens and the message is ignored.
                    string[] cmdline = message.Split(' ');
                    if ((cmdline.Length == 2) && (cmdline[0] == "/takeaction"))
                    {
                        this.IsToastTakeAction = true;
                        this.ToastScanXml = cmdline[1];
                        
                        DoCommandLineOperations();
                    }
                    // Set whatever the content, so unrecognized WM_COPYDATA text is also consumed
                    // here.
                    handled = true;
                    break;
            }
            return IntPtr.Zero;
        }

        private void PIIScannerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 注册主题色更改消息
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

            // At load only high-contrast mode swaps dictionaries; in normal mode the dictionaries
            // declared in XAML stay until a HighContrast change occurs.
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme();
            }

            // Load Settings
            _viewModel.LoadSettings();

            _viewModel.ScanPageViewModel.LoadScheduledScanner();

            // Appends the items and dictionary keys without clearing them first, so it must run
            // only once per window.
            InitViewZoomInOutComboBox();

            FileOperation.MakeGlobalTempDir();
        }

        /// <summary>
        /// PIIScannerWindow_Closed also calls this with null arguments, so it must not use sender
        /// or e. The static event would otherwise keep this window referenced after it closes.
        /// </summary>
        private void PIIScannerWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // 解除事件绑定
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;

            _source.RemoveHook(new HwndSourceHook(WndProc));
        }

        private void PIIScannerWindow_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void PIIScannerWindow_Closed(object sender, EventArgs e)
        {
            // The settings, including the zoom index stored by
            // ViewZoomInOutComboBox_SelectionChanged, are saved first. Temporary files are then
            // deleted, and the view model finishes its shared-service wait and job cleanup before
            // the interop teardown below.
            _viewModel.SaveSettings();
            Settings.Default.Save();

            FileOperation.DeleteGlobalTempDir();

            _viewModel.WaitLoadQuavotorSharedService();

            _viewModel.DisposeJobManagement();

            PIIScannerWindow_Unloaded(null, null); // 确保PIIScannerWindow_Unloaded被调用

            if (IsCalledByQuavoTor)
            {
                if (PipeServer != null)
                {
                    // The pipe is closed only in parent mode, the mode in which it was expected to
                    // be set.
                    PipeServer.Disconnect();
                    PipeServer.Dispose();
                }

                NativeMethods.EnableWindow(ParentHandle, true);
                NativeMethods.SetForegroundWindow(ParentHandle);
            }

            if (QuavotorSharedServiceHandle != IntPtr.Zero)
                QuavoTorMethods.DestroySession(QuavotorSharedServiceHandle);
        }

        private void SetWpfDragDropEffect(DragEventArgs e)
        {
            // Forwards the enter, over and leave phases to the matching WpfDragDropHelper call;
            // the drop itself is handled in DragFileBorder_DragAndDrop.
            if (e.RoutedEvent == DragDrop.DragEnterEvent)
            {
                WpfDragDropHelper.DragEnter(e, this, this);
            }
            else if (e.RoutedEvent == DragDrop.DragOverEvent)
            {
                WpfDragDropHelper.DragOver(e, this);
            }
            else if (e.RoutedEvent == DragDrop.DragLeaveEvent)
            {
                WpfDragDropHelper.DragLeave();
            }
        }

        private void DragFileBorder_DragAndDrop(object sender, DragEventArgs e)
        {
            // IsDragging stays true from enter until drop or leave, so the view model can reflect
            // a drag in progress.
            if (e.RoutedEvent == DragDrop.DragEnterEvent)
            {
                _viewModel.IsDragging = true;
            }
            else if (e.RoutedEvent == DragDrop.DropEvent || e.RoutedEvent == DragDrop.DragLeaveEvent)
            {
                _viewModel.IsDragging = false;
            }

            if (e.RoutedEvent == DragDrop.DragEnterEvent || 
                e.RoutedEvent == DragDrop.DragOverEvent || 
                e.RoutedEvent == DragDrop.DragLeaveEvent)
            {
                // Starts at None so a drag without a file list shows the no-drop effect. Only a
                // non-empty FileDrop array raises it to Copy and passes the event on to the
                // helper.
                e.Effects = DragDropEffects.None;

                if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    string[] files = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
                    WpfDragDropHelper.SetDropDescription(e.Data, WpfDragDropHelper.DropImageType.Copy, Properties.Resources.LABLE_SCAN, string.Empty);
                    if (files != null)
                    {
                        if ((files.Length >= 1))
                        {
                            e.Effects = DragDropEffects.Copy;
                            SetWpfDragDropEffect(e);
                        }
                    }
                }
                e.Handled = true;
            }
            else if (e.RoutedEvent == DragDrop.DropEvent && e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
                if (files != null && files.Length > 0)
                {
                    // The file list is read before the queued action, and the lambda captures it
                    // for use after this handler returns.
                    WpfDragDropHelper.Drop(e, this);

                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // resolve the issue where user might open this tool from explorer 
                        // the first time of drag and drop doesn't work
                        Activate();
                        // after click the consecutive drag and drop the command will be execute
                        _viewModel.MainViewCommands.DragFromExplorerCommand.Execute(files);
                    }));

                    e.Handled = true;
                }
            }
        }

        private void ScheduledScanGrid_HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each column gets half the name column width, e.g. 300 gives 150.
            double columnWidth = ScanNameColumn.ActualWidth / 2;
            _viewModel.ScannerListColumnWidth = columnWidth;
        }

        private void ScheduledScanListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.ScanPageViewModel.UpdateSelectedScanList(e.AddedItems, e.RemovedItems);
        }

        /// <summary>
        /// grid instance border changed,
        /// listview spread
        /// </summary>
        private void ResultGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each column gets a third of the name column width, e.g. 300 gives 100.
            double columnWidth = ResultNameColumn.ActualWidth / 3;
            _viewModel.ResultListColumnWidth = columnWidth;
        }

        private void ResultListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.ResultPageViewModel.UpdateSelectedResultList(e.AddedItems, e.RemovedItems);
        }

        private void ViewZoomInOutComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;

            double state = 0;
            // Any index that is missing from the map or mapped to 0 takes the fit branch,
            // including -1 when nothing is selected. That branch in turn does nothing unless the
            // last item, size to fit, is selected.
            if (_zoomInOutDiction.TryGetValue(comboBox.SelectedIndex, out state) && state != 0) // 100%, 110%, 125%, 150%, 175%, 200%, 250%, 300%, 350%, 400%, 500%, 600%
            {
                // Preset factors are scaled by 1.147, so the 2 entry gives 2.294.
                // CalScaleForFitToSizeIndex uses the same multiplier, so wheel steps match these
                // scales.
                scaleTransform.ScaleX = state * 1.147;
                scaleTransform.ScaleY = state * 1.147;
            }
            else // fit to SIZE
            {
                CalScaleForFitToSize(true);
            }

            Point p = new Point(PreViewScrollViewer.ViewportWidth / 2, PreViewScrollViewer.ViewportHeight / 2);
            PreViewScrollViewer.TranslatePoint(p, ImageViewerGrid);

            // Kept only in memory here; Settings.Default.Save in PIIScannerWindow_Closed writes it
            // out.
            Properties.Settings.Default.PreviewZoomInOutSelectedIndex = comboBox.SelectedIndex;
        }

        private void PageUpBtn_Click(object sender, RoutedEventArgs e)
        {
            TurnToNextPage(false);
        }

        private void PageDownBtn_Click(object sender, RoutedEventArgs e)
        {
            TurnToNextPage(true);
        }

        private void CurPageTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            if (e.Key == Key.Return)
            {
                int number = 0;
                if (int.TryParse(tb.Text, out number) &&
                    number > 0 &&
                    number <= _viewModel.PreviewPageViewModel.TotalPageCount)
                {
                    // The text is 1-based and the view model index 0-based, so typing 3 loads
                    // index 2. Text of 0, a number above TotalPageCount, or non-numeric text shows
                    // a warning and selects the text for retyping.
                    _viewModel.PreviewPageViewModel.UpdatePreviewImageAsync(number - 1, true);
                }
                else
                {
                    FlatMessageWindows.DisplayWarningMessage(
                        new WindowInteropHelper(this).Handle,
                        string.Format(Properties.Resources.WARNING_NO_PAGE_NUMBER, tb.Text)
                        );
                    tb.SelectAll();
                }
            }
        }

        private void CurPageTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // restore the wrong value
            CurPageTextBox.Text = _viewModel.PreviewPageViewModel.PreviewPageNumber.ToString();
        }

        private void CurPageTextBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            // Selects the whole number only when the double click comes from the TextBox itself.
            if (e.Source is TextBox)
            {
                tb.SelectAll();
                e.Handled = true;
            }
        }

        private void PreViewScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Captured before the zoom index changes. PreViewScrollViewer_ScrollChanged then
                // shifts the offsets so the page point under the pointer stays there once the
                // extent changes.
                _lastMousePosition = Mouse.GetPosition(ImageViewerGrid);

                // When leaving size to fit, the index is set from CalScaleForFitToSizeIndex and
                // then adjusted by the step below. With index 4, wheel up sets 3 and then steps to
                // 4, the smallest preset above the fit scale; wheel down sets 4 and then steps to
                // 3, the largest preset below it.
                if (ViewZoomInOutComboBox.SelectedIndex == ViewZoomInOutComboBox.Items.Count - 1) 
                {
                    int index = CalScaleForFitToSizeIndex();

                    if (e.Delta > 0) 
                    {
                        ViewZoomInOutComboBox.SelectedIndex = --index; 
                    }

                    if (e.Delta < 0) 
                    {
                        ViewZoomInOutComboBox.SelectedIndex = index;
                    }

                }

                // Count - 3 is the last percentage item, so zooming in never lands on actual size
                // or fit, and zooming out stops at the first item. Each SelectedIndex change
                // raises ViewZoomInOutComboBox_SelectionChanged, which applies the scale.
                if (e.Delta > 0 && ViewZoomInOutComboBox.SelectedIndex < ViewZoomInOutComboBox.Items.Count - 3)
                {
                    ViewZoomInOutComboBox.SelectedIndex++;
                }

                if (e.Delta < 0 && ViewZoomInOutComboBox.SelectedIndex > 0)
                {
                    ViewZoomInOutComboBox.SelectedIndex--;
                }

                Point p = new Point(PreViewScrollViewer.ViewportWidth / 2, PreViewScrollViewer.ViewportHeight / 2);
                _lastCenterPosition = PreViewScrollViewer.TranslatePoint(p, ImageViewerGrid);

                e.Handled = true;
            }
            else
            {
                // Without Ctrl the wheel turns pages: wheel up at the top goes to the previous
                // page, and wheel down at the bottom goes to the next. When the page fits,
                // VerticalOffset and ScrollableHeight are both 0, so either direction turns a
                // page. The event is not marked handled.
                if (e.Delta > 0)
                {
                    if (PreViewScrollViewer.VerticalOffset == 0)
                    {
                        TurnToNextPage(false);
                    }
                }
                else if (PreViewScrollViewer.VerticalOffset == PreViewScrollViewer.ScrollableHeight)
                {
                    TurnToNextPage(true);
                }
            }
        }

        private void PreViewScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //if user do the scrollviewer's scrolling operation and the scrolled content's size didn't change, simply change scrollviewer's scroll position
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                // Only an extent change, which comes from rescaling, needs correcting. The pointer
                // position from Ctrl+wheel takes precedence and is used once; the stored center is
                // the fallback.
                Point? targetBefore = null;
                Point? targetNow = null;

                if (!_lastMousePosition.HasValue)
                {
                    if (_lastCenterPosition.HasValue)
                    {
                        Point centerOfViewport = new Point(PreViewScrollViewer.ViewportWidth / 2, PreViewScrollViewer.ViewportHeight / 2);
                        Point centerOfTargetNow = PreViewScrollViewer.TranslatePoint(centerOfViewport, ImageViewerGrid);

                        targetBefore = _lastCenterPosition;
                        targetNow = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore = _lastMousePosition;
                    targetNow = Mouse.GetPosition(ImageViewerGrid);

                    _lastMousePosition = null;
                }

                if (targetBefore.HasValue)
                {
                    // Converts grid units into extent units. For example, an extent width of 2000
                    // over a grid width of 1000 gives 2, so a point that moved from X 300 to X 250
                    // raises HorizontalOffset by 100.
                    double multiplicatorX = e.ExtentWidth / ImageViewerGrid.ActualWidth;
                    double multiplicatorY = e.ExtentHeight / ImageViewerGrid.ActualHeight;

                    double newOffsetX = PreViewScrollViewer.HorizontalOffset - ((targetNow.Value.X - targetBefore.Value.X) * multiplicatorX);
                    double newOffsetY = PreViewScrollViewer.VerticalOffset - ((targetNow.Value.Y - targetBefore.Value.Y) * multiplicatorY);

                    // A zero grid size makes the ratio NaN; in that case the offsets are left
                    // unchanged.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    PreViewScrollViewer.ScrollToHorizontalOffset(newOffsetX);
                    PreViewScrollViewer.ScrollToVerticalOffset(newOffsetY);
                }
            }

            // This runs on every scroll change, including viewport resizes, so size to fit follows
            // the window size.
            if (ViewZoomInOutComboBox.SelectedIndex == ViewZoomInOutComboBox.Items.Count - 1)
            {
                CalScaleForFitToSize(true);
            }
        }

        private void Slider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    // The arrow keys move the slider by exactly 1 and are marked handled so the
                    // default step does not also apply.
                    this.Slider.Value -= 1;
                    e.Handled = true;
                    break;
                case Key.Right:
                    this.Slider.Value += 1;
                    e.Handled = true;
                    break;
            }

            base.OnPreviewKeyDown(e);
        }
        #endregion

        #region private methods
        private void AdjustLocation()
        {
            // -1 in either setting means no position was saved, so the XAML or startup position
            // stays.
            if (Settings.Default.WindowPosLeft != -1 && Settings.Default.WindowPosTop != -1)
            {
                Left = Settings.Default.WindowPosLeft;
                Top = Settings.Default.WindowPosTop;
            }

            bool visibleOnAnyScreen = false;
            // Only the top-left corner is tested. If it lies in no screen's working area, for
            // example after a monitor was removed, the window moves to the primary work area.
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains((int)this.Left, (int)this.Top))
                {
                    visibleOnAnyScreen = true;
                    break;
                }
            }

            if (!visibleOnAnyScreen)
            {
                this.Left = SystemParameters.WorkArea.Left;
                this.Top = SystemParameters.WorkArea.Top;
            }
        }

        private void DisableMinizeButton()
        {
            // Clears only the WS_MINIMIZEBOX bit and keeps the other style bits.
            NativeMethods.SetWindowLong(WindowHandle, NativeMethods.GWL_STYLE,
                    NativeMethods.GetWindowLong(WindowHandle, NativeMethods.GWL_STYLE) & ~NativeMethods.WS_MINIMIZEBOX
                );
        }

        private Process[] FilterAccessDeniedProcesses(Process[] processes)
        {
            // filter out proceses that access denied (cannot be detected)
            List<Process> availableProcesses = new List<Process>();
            // Reading StartTime throws Win32Exception for a process that cannot be queried; such
            // processes are dropped, and the rest keep their order.
            foreach (Process p in processes)
            {
                try
                {
                    DateTime startTime = p.StartTime;
                    availableProcesses.Add(p);
                }
                // skip access denied processes
                catch (System.ComponentModel.Win32Exception)
                {
                }
            }

            return availableProcesses.ToArray();
        }

        private void InitViewZoomInOutComboBox()
        {
            // Order matters. The 16 percentage items line up with the values array in
            // CalScaleForFitToSizeIndex, actual size sits at Count - 2, and size to fit sits at
            // Count - 1, which the fit checks test.
            ViewZoomInOutComboBox.Items.Add("10%");
            ViewZoomInOutComboBox.Items.Add("25%");
            ViewZoomInOutComboBox.Items.Add("50%");
            ViewZoomInOutComboBox.Items.Add("75%");
            ViewZoomInOutComboBox.Items.Add("100%");
            ViewZoomInOutComboBox.Items.Add("110%");
            ViewZoomInOutComboBox.Items.Add("125%");
            ViewZoomInOutComboBox.Items.Add("150%");
            ViewZoomInOutComboBox.Items.Add("175%");
            ViewZoomInOutComboBox.Items.Add("200%");
            ViewZoomInOutComboBox.Items.Add("250%");
            ViewZoomInOutComboBox.Items.Add("300%");
            ViewZoomInOutComboBox.Items.Add("350%");
            ViewZoomInOutComboBox.Items.Add("400%");
            ViewZoomInOutComboBox.Items.Add("500%");
            ViewZoomInOutComboBox.Items.Add("600%");
            ViewZoomInOutComboBox.Items.Add(Properties.Resources.INFO_VIEW_BY_ACTUAL_SIZE);
            ViewZoomInOutComboBox.Items.Add(Properties.Resources.INFO_VIEW_BY_SIZE_TO_FIT);

            _zoomInOutDiction.Add((int)ZoomInOutOptions.TEN, 0.1);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.TWENTY_FIVE, 0.25);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.FIFTY, 0.5);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.SEVENTY_FIVE, 0.75);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.ONE_HUNDRED, 1);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.ONE_HUNDRED_TEN, 1.1);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.ONE_HUNDRED_TWENTY_FIVE, 1.25);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.ONE_HUNDRED_FIFTY, 1.5);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.ONE_HUNDRED_SEVENTY_FIVE, 1.75);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.TWO_HUNDRED, 2);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.TWO_HUNDRED_FIFTY, 2.5);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.THREE_HUNDRED, 3);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.THREE_HUNDRED_FIFTY, 3.5);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.FOUR_HUNDRED, 4);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.FIVE_HUNDRED, 5);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.SIX_HUNDRED, 6);
            _zoomInOutDiction.Add((int)ZoomInOutOptions.ONE_HUNDRED_NYMERIC, 1);

            // Sized to the wider of the two text labels plus 50, so either label fits in the box.
            ViewZoomInOutComboBox.Width = 
                MeasureTextWidth(Properties.Resources.INFO_VIEW_BY_SIZE_TO_FIT) >
                MeasureTextWidth(Properties.Resources.INFO_VIEW_BY_ACTUAL_SIZE) ?
                MeasureTextWidth(Properties.Resources.INFO_VIEW_BY_SIZE_TO_FIT) :
                MeasureTextWidth(Properties.Resources.INFO_VIEW_BY_ACTUAL_SIZE);
            ViewZoomInOutComboBox.Width += 50;
        }

        private double MeasureTextWidth(string text, double fontSize = 12, string fontFamily = "SegoeUI")
        {
            FormattedText formattedText = new FormattedText(
                                                text,
                                                System.Globalization.CultureInfo.InvariantCulture,
                                                FlowDirection.LeftToRight,
                                                new Typeface(fontFamily.ToString()),
                                                fontSize,
                                                Brushes.Black);

            // Counts trailing spaces, which a plain Width would leave out.
            return formattedText.WidthIncludingTrailingWhitespace;
        }

        private int CalScaleForFitToSizeIndex()
        {
            // Called with false to refresh _sizeToFitX without changing the displayed scale.
            CalScaleForFitToSize(false);
            double[] values = { 0.1, 0.25, 0.5, 0.75, 1, 1.1, 1.25, 1.5, 1.75, 2, 2.5, 3, 3.5, 4, 5, 6, };
            int index = 0;

            // Counts the presets whose scaled value is below the fit factor. For a fit of 0.9, the
            // scaled values 0.1147, 0.28675, 0.5735 and 0.86025 are lower and 1.147 is not, giving
            // 4.
            foreach (double value in values)
            {
                if (_sizeToFitX > (value * 1.147)) 
                {
                    index++;
                }
            }

            return index;
        }

        private void CalScaleForFitToSize(bool show)
        {
            // Does nothing unless size to fit, the last item, is selected.
            if (ViewZoomInOutComboBox.SelectedIndex != ViewZoomInOutComboBox.Items.Count - 1)
            {
                return;
            }
            else
            {
                // Without a loaded page there is no size to divide by, so the current scale is
                // kept.
                if (_viewModel.PreviewPageViewModel.PreviewPageImage == null)
                {
                    return;
                }

                // Leaves a 10-unit margin on each axis. A 810×610 viewer and an 800×1200 image
                // give 1.0 and 0.5, and the smaller value, 0.5, fits the whole page.
                _sizeToFitX = (PreViewScrollViewer.ActualWidth - 10) / (_viewModel.PreviewPageViewModel.PreviewPageImage.Width);
                _sizeToFitY = (PreViewScrollViewer.ActualHeight - 10) / (_viewModel.PreviewPageViewModel.PreviewPageImage.Height);

                double minFactor = Math.Min(_sizeToFitX, _sizeToFitY);

                if (show)
                {
                    scaleTransform.ScaleX = minFactor;
                    scaleTransform.ScaleY = minFactor;
                }

                _sizeToFitX = minFactor;
                _sizeToFitY = minFactor;
            }
        }

        private void ViewModel_PageUpdateFinishEvent()
        {
            if (_isPageUpDownChanged == true)
            {
                if (_scrollToBottomAfterUpdate)
                {
                    // After moving to the previous page the view lands at its bottom; after moving
                    // to the next page it lands at its top.
                    PreViewScrollViewer.ScrollToBottom();
                    _scrollToBottomAfterUpdate = false;
                }
                else
                {
                    PreViewScrollViewer.ScrollToTop();
                }

                _isPageUpDownChanged = false;
            }
        }

        private bool TurnToNextPage(bool isPageDown, bool doMouseWheel = false)
        {
            // PreviewPageNumber is 1-based and this index is 0-based.
            int index = _viewModel.PreviewPageViewModel.PreviewPageNumber - 1;
            if (isPageDown)
            {
                // Page down is allowed while the current page is not the last: with 5 pages,
                // indices 0 to 3.
                if (index >= 0 && index < _viewModel.PreviewPageViewModel.TotalPageCount - 1)
                {
                    _isPageUpDownChanged = true;
                    _viewModel.PreviewPageViewModel.TurnToNextPage(isPageDown);

                    return true;
                }
            }
            else
            {
                // Page up is allowed from index 1 upward, so the first page returns false.
                if (index > 0 && index < _viewModel.PreviewPageViewModel.TotalPageCount)
                {
                    _isPageUpDownChanged = true;
                    // Ending the previous page at its bottom lets upward reading or wheel
                    // scrolling continue without a jump.
                    _scrollToBottomAfterUpdate = true;
                    _viewModel.PreviewPageViewModel.TurnToNextPage(isPageDown);

                    return true;
                }
            }

            return false;
        }

        public void SetParentHandle(IntPtr parentHwnd)
        {
            // The parent is a native handle rather than a WPF Window, so ownership is set through
            // WindowInteropHelper, and the window is centered on that parent.
            ParentHandle = parentHwnd;
            if (ParentHandle != IntPtr.Zero)
            {
                WindowInteropHelper wih = new WindowInteropHelper(this);
                wih.Owner = ParentHandle;

                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                this.SetWindowStartupCenter(ParentHandle);
            }
        }

        public void DoCommandLineOperations()
        {
            // Queued at Normal priority on the UI thread so that callers such as WndProc return
            // first. Parent mode takes precedence over the toast flag.
            Dispatcher.InvokeAsync(new Action(async () => {
                _viewModel.WaitLoadQuavotorSharedService();
                if (IsCalledByQuavoTor)
                {
                    await this._viewModel?.ScanByQuavoTor(ArchiveFileList, ArchiveName);
                }
                else if (this.IsToastTakeAction)
                {
                    this._viewModel?.ExecuteToastTakeAction();
                }
            }), DispatcherPriority.Normal);
        }
        #endregion

        #region for viewmodel
        public void AdjustPaneCursor(bool enable)
        {
            // While a task is busy the ribbon is disabled and the wait cursor is shown.
            // Mouse.UpdateCursor refreshes the cursor without the pointer having to move.
            FakeRibbonTabControl.IsEnabled = enable;
            Cursor = (enable) ? null : Cursors.Wait;
            Mouse.UpdateCursor();
        }


        /// <summary>
        /// Dynamically switch ItemTemplate of ResultListView, for it can be represented 
        /// by different types depends on scan option
        /// </summary>
        public void SwitchResultListItemTemplate(string template, IEnumerable source)
        {
            // FindResource throws if no resource has this key.
            var itemTemplate = (DataTemplate) this.FindResource(template);
            ResultListView.ItemTemplate = itemTemplate;
            ResultListView.ItemsSource = source;
        }

        public void UnSelectResultList()
        {
            ResultListView.UnselectAll();
            // Also unchecks the select-all box so it matches the cleared selection.
            RetSelectAllCheckBox.IsChecked = false;
        }
        #endregion

        #region handle viewmpdel changed status
        public void UpdateViewZoomInOutComboBoxSelection()
        {
            // -1 means no stored choice, so the preview falls back to size to fit. Setting
            // SelectedIndex raises ViewZoomInOutComboBox_SelectionChanged, which applies the
            // scale.
            if (_viewModel.SettingPageViewModel.PreviewZoomInOutSelectedIndex != -1)
            {
                ViewZoomInOutComboBox.SelectedIndex = _viewModel.SettingPageViewModel.PreviewZoomInOutSelectedIndex;
            }
            else
            {
                ViewZoomInOutComboBox.SelectedIndex = ViewZoomInOutComboBox.Items.Count - 1;
            }
        }
        #endregion

        #region loading animation
        public void SetWindowLoadingStatus(bool isLoading)
        {
            // Invoke runs synchronously on the UI thread, so worker threads can call this method.
            // The GIF is attached only while LoadingGif has no Source, and Hidden keeps the grid's
            // layout space.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                if (LoadingGif.Source == null)
                {
                    var imageUri = @"pack://application:,,,/PIIScanner;component/Resources/Loading.gif";
                    var imageAnimationSource = new BitmapImage();
                    imageAnimationSource.BeginInit();
                    imageAnimationSource.UriSource = new Uri(imageUri);
                    imageAnimationSource.EndInit();
                    ImageBehavior.SetAnimatedSource(LoadingGif, imageAnimationSource);
                }

                loadingGrid.Visibility = isLoading ? Visibility.Visible : Visibility.Hidden;
            }));
        }
        #endregion

        #region pipe communication with quavotor
        public bool CheckCurrentArchiveIsReadOnly()
        {
            bool readOnly = false;

            try
            {
                // The request is the method name followed by a tab, sent as UTF-16.
                string text = "CheckCurrentArchiveIsReadOnly" + "\t";

			    byte[] buffer = Encoding.Unicode.GetBytes(text);
			    PipeServer.Flush();
			    PipeServer.Write(buffer, 0, buffer.Length);

                // Ten bytes hold at most five UTF-16 characters. A reply of "1" makes the archive
                // read-only and "0" makes it writable.
                byte[] isReadOnly = new byte[10];
				PipeServer.Read(isReadOnly, 0, 10);
                readOnly = !(int.Parse(Encoding.Unicode.GetString(isReadOnly)) == 0);
            }
            catch (ObjectDisposedException)
            {
                // A disposed pipe means the parent connection is gone, so the window closes and
                // false is returned.
                this.Close();
                readOnly = false;
            }
            catch
            {
                // Any other failure, including an unparsable reply or a null PipeServer, reports
                // the archive as read-only.
                readOnly = true;
            }

            return readOnly;
        }

        public bool RemoveFileFromArchive(string fileName)
        {
            bool removed = false;
            
            try
            {
                // The request carries the window handle, the file name and the verb, e.g.
                // "1234\treport.pdf\tdel".
                string text = string.Format("{0}\t{1}\tdel", this.WindowHandle.ToInt64(), fileName);
			    byte[] buffer = Encoding.Unicode.GetBytes(text);
			    PipeServer.Flush();
			    PipeServer.Write(buffer, 0, buffer.Length);

                byte[] isDeleteSucceed = new byte[10];
				PipeServer.Read(isDeleteSucceed, 0, 10);
                // Same reply format as the read-only check: a nonzero integer in at most five
                // UTF-16 characters means the delete succeeded. Any exception other than
                // ObjectDisposedException also returns false, so a failed exchange is reported as
                // failure.
                removed = !(int.Parse(Encoding.Unicode.GetString(isDeleteSucceed)) == 0);
            }
            catch (ObjectDisposedException)
            {
                // As in CheckCurrentArchiveIsReadOnly, a disposed pipe closes the window.
                this.Close();
                removed = false;
            }
            catch
            {
                removed = false;
            }

            return removed;
        }
        #endregion

        
    }
}
