/*
 * Shows file previews in one shared window that is reused, driving the previewHandle control and a
 * PreviewWindowViewModel bound as DataContext. Preview loads a new file, but for the same path
 * already previewed successfully it only gives focus back to the zoom button that had it when the
 * window last closed. A normal close hides the window and cancels the close, so the instance and
 * its preview stay alive. ForceClosed disposes the control, closes the window for real, and clears
 * the shared instance. The mouse wheel, the two zoom buttons and left-button drags change the zoom
 * and the image offset through _slider, _x and _y.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using GalroVel.CommonUtils;
using GalroVel.ViewModel;

namespace GalroVel.View
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : Window
    {
        /// <summary>
        /// Zoom position, kept at zero or above by the wheel handler; the zoom factor is _slider *
        /// 20 / 100 + 1, so 0 gives 1 and 5 gives 2.
        /// </summary>
        double _slider = 0;
        /// <summary>
        /// Shared instance, null until the first CreatePreviewWindow call and again after
        /// ForceClosed.
        /// </summary>
        private static PreviewWindow singletonPreviewWindow;

        private PreviewWindowViewModel _viewModel;
        public PreviewWindowViewModel ViewModel
        {
            get { return _viewModel; }
        }

        private bool _isdragging;
        private int _x;
        private int _y;

        private string _currentFilePath; //the last time preview file path
        private bool _currentFilePreviewSuccess;
        /// <summary>
        /// Captured in OnClosing so that Preview can restore focus when the same file is shown
        /// again.
        /// </summary>
        private bool _focusInBestFitButton; //when button focus, then the windows closed, while preview other file
        private bool _focusInActualSizeButton;

        private PreviewWindow()
        {
            _viewModel = new PreviewWindowViewModel();
            InitializeComponent();
            DataContext = _viewModel;
        }

        public static PreviewWindow CreatePreviewWindow()
        {
            if (singletonPreviewWindow == null)
            {
                singletonPreviewWindow = new PreviewWindow();
            }
            return singletonPreviewWindow;
        }


        public void Preview(string filePath)
        {
            // The path comparison is case-sensitive; a repeat of a successful preview returns
            // early without reloading the file.
            if (string.Compare(filePath, _currentFilePath) == 0 && _currentFilePreviewSuccess)
            {
                if (_focusInBestFitButton)
                {
                    BestFitButton.Focus();
                }
                else if (_focusInActualSizeButton)
                {
                    ActualSizeButton.Focus();
                }
                return;
            }

            _currentFilePath = filePath;
            previewHandle.Focus();
            previewHandle.ClearPreview();
            // An alpha of 0 gives a fully transparent background.
            previewHandle.SetPreviewBackground(Color.FromArgb(0, 255, 255, 255));
            _slider = 0;
            _viewModel.PreviewTitle = Path.GetFileName(filePath);
            _viewModel.PreviewWindowTitle = Properties.Resources.TEXT_PREVIEW + " " + _viewModel.PreviewTitle;
            _viewModel.IsPreviewSupported = NativeMethods.IsPreviewSupported(filePath);
            // Set to true first so that an unsupported file does not leave the view waiting; a
            // supported file sets it to false while loading and then to the load result.
            _viewModel.IsPreviewReady = true;
            if (_viewModel.IsPreviewSupported)
            {
                _viewModel.IsPreviewReady = false;
                var success = previewHandle.PreviewFile(filePath);
                _viewModel.IsPreviewSupported = success;
                _viewModel.IsPreviewReady = success;
                _viewModel.IsPreviewingImage = NativeMethods.IsImageFile(filePath);
                _currentFilePreviewSuccess = success;
            }
        }

        private void previewhandle_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Each wheel event moves the value by 5 whatever the size of Delta, and the clamp at 0
            // keeps the zoom factor at 1 or above.
            _slider = e.Delta > 0 ? _slider + 5 : _slider - 5;
            if (_slider < 0)
            {
                _slider = 0;
            }

            // For example, after two upward notches _slider is 10, and 10 * 20 / 100 + 1 gives a
            // zoom of 3.
            previewHandle.ZoomImage(_slider * 20 / 100 + 1);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Focus is recorded before previewHandle.Focus moves it away from the buttons.
            _focusInBestFitButton = BestFitButton.IsFocused;
            _focusInActualSizeButton = ActualSizeButton.IsFocused;

            previewHandle.Focus();
            // Unless ForceClosed set the flag, the window is hidden and the close is cancelled,
            // which keeps the shared instance alive.
            if (!_forceClosed)
            {
                this.Hide();
                e.Cancel = true;
            }
        }

        private bool _forceClosed;
        public void ForceClosed()
        {
            // The flag is set before Close so that OnClosing lets the close go ahead; clearing the
            // shared reference makes the next CreatePreviewWindow build a new window.
            _forceClosed = true;
            this.previewHandle.Dispose();
            this.Close();
            singletonPreviewWindow = null;
        }

        private void ActualSizeButton_Click(object sender, RoutedEventArgs e)
        {
            var scale = previewHandle.GetActualSizeScale();
            // Inverts the zoom formula so that later wheel steps continue from the actual-size
            // scale rather than from zero.
            _slider = (scale - 1) / 20 * 100;

            previewHandle.ZoomImage(_slider * 20 / 100 + 1);
        }

        private void BestFitButton_Click(object sender, RoutedEventArgs e)
        {
            _slider = 0;
            previewHandle.ZoomImage(1);
        }

        private void Previewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Limits the window height to the height of a maximized window on the primary screen.
            this.MaxHeight = System.Windows.SystemParameters.MaximizedPrimaryScreenHeight;
        }

        private void PreviewHandle_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }

            // Only a left press starts a drag, and the press point becomes the origin for later
            // offsets.
            _isdragging = true;
            _x = e.X;
            _y = e.Y;
        }

        private void PreviewHandle_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }

            if (_isdragging)
            {
                // The move is saved only when a left-button drag was in progress, and the flag is
                // cleared afterwards.
                previewHandle.SaveMoveImage();
            }
            _isdragging = false;
        }

        private void Previewer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Close goes through OnClosing, so Escape hides the window instead of destroying
                // it.
                this.Close();
            }
        }

        private void PreviewHandle_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (_isdragging)
            {
                // The offset is measured from the press point, not from the previous move event.
                previewHandle.OnMoveImage(e.X - _x, e.Y - _y);
            }
        }
    }
}
