/*
 * Shows a modal WPF dialog that asks for a PDF's password and accepts it only once Aspose.Pdf can
 * open the file with that password. The static ShowDialog runs ThreadShowDialog on the
 * application's dispatcher or, if there is none, on the calling thread's dispatcher.
 * ThreadShowDialog builds the window, binds a fresh view model through InitDataContext and, when
 * given a native owner handle, centres the window over that owner with SetWindowStartupCenter.
 * Button_Click stores the verified password in the view model, and ThreadShowDialog reads it back
 * after the window closes. A masked PasswordBox and a plain TextBox take turns holding the text,
 * and the eye icon swaps which one is visible.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using WXFSGNPDF.Properties;
using WXFSGNPDF.SgnPDFDlg.Utils;
using System.IO;
using Aspose.Pdf;
using WXFSGNPDF.SgnPDFDlg.ViewModel;
using System.Windows.Threading;

namespace WXFSGNPDF.SgnPDFDlg.View
{
    public partial class PDFFilePasswordView : Window
    {
        /// <summary>
        /// Path of the PDF to check; Button_Click opens it, so InitDataContext must run before the
        /// window is shown.
        /// </summary>
        string PdfFile;
        public PDFFilePasswordView()
        {
            InitializeComponent();

            // Starts with the "enable" eye icon to match the initial state, where the masked
            // PasswordBox is the visible control.
            ImgShowHide.Source = Imaging.CreateBitmapSourceFromHIcon(Resource.EyeballEnable.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public void InitDataContext(string pdfFile)
        {
            // A new view model on each call, so a password from an earlier use cannot carry over.
            var instance = new PDFFilePasswordViewModel();
            this.DataContext = instance;

            ContentPasswordBox.Password = null;
            // PassWord stays null unless Button_Click verifies a password, so a cancelled dialog
            // hands null back to the caller.
            instance.PassWord = null;

            PdfFile = pdfFile;
            // Only the file name goes into the title, e.g. "C:\docs\a.pdf" becomes "a.pdf".
            DialogTitle.Text = string.Format(Resource.INFO_ENTER_PASSWORD, Path.GetFileName(pdfFile));
        }

        /// <summary>
        /// Returns true only when the user confirmed a password that opened the file; otherwise
        /// password comes back null.
        /// </summary>
        public static bool ShowDialog(IntPtr owner, string pdfFile, out string password)
        {
            bool ret = false;
            // Out parameters cannot be used inside an anonymous method, so the delegate writes to
            // these locals, which are copied out afterwards.
            string tmpPassword = null;
            // Without a WPF Application (in-process COM) the dialog runs on the calling STA thread.
            (Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher).Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                // Invoke is synchronous, so tmpPassword and ret are already set when it returns.
                ThreadShowDialog(owner, pdfFile, out tmpPassword, out ret);
            });
            password = tmpPassword;
            return ret;
        }

        private static void ThreadShowDialog(IntPtr owner, string pdfFile, out string password, out bool ret)
        {
            var dlg = new PDFFilePasswordView();
            dlg.InitDataContext(pdfFile);
            // With no owner, the window keeps the startup position set in its XAML.
            if (owner != IntPtr.Zero)
            {
                if (!NativeMethods.IsWindowVisible(owner))
                {
                    // A hidden owner gives the dialog no visible parent, so a taskbar button keeps
                    // it reachable.
                    dlg.ShowInTaskbar = true;
                }
                dlg.SetWindowStartupCenter(owner);
            }

            // Blocks until DialogResult is set or the window is closed; a null result (closed
            // without a choice) is treated as false.
            var rst = dlg.ShowDialog();
            password = (dlg.DataContext as PDFFilePasswordViewModel).PassWord;
            ret = rst ?? false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reads whichever control is visible, because the hidden one is only updated when the
            // user toggles between them.
            var pass = ContentPasswordBox.IsVisible ? ContentPasswordBox.Password : PasswordTextBox.Text;
            try
            {
                // Opening the document is the password check itself; the Document object is not
                // kept.
                new Document(PdfFile, pass);
            }
            catch (InvalidPasswordException)
            {
                // A wrong password keeps the dialog open with a warning so the user can retry.
                WarningMessageTextBlock.Visibility = Visibility.Visible;
                WarningMessageTextBlock.Text = Properties.Resource.ERROR_PASSWORD_INCORRECT;
                return;
            }
            catch (Exception)
            {
                // Any other failure closes the dialog with false, which looks the same to the
                // caller as a cancel.
                this.DialogResult = false;
                return;
            }
            (this.DataContext as PDFFilePasswordViewModel).PassWord = pass;
            // The password is stored before DialogResult is set, because setting DialogResult
            // closes the window and ThreadShowDialog reads the view model right after that.
            this.DialogResult = true;
        }

        private void ImgShowHide_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ContentPasswordBox.IsVisible)
            {
                ShowPassword();
            }
            else
            {
                HidePassword();
            }
        }
        private void ShowPassword()
        {
            ImgShowHide.Source = Imaging.CreateBitmapSourceFromHIcon(Resource.EyeballDisable.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            PasswordTextBox.Visibility = Visibility.Visible;
            ContentPasswordBox.Visibility = Visibility.Hidden;
            // Copies the typed text across so it survives the switch, then puts the caret at the
            // end.
            PasswordTextBox.Text = ContentPasswordBox.Password;
            PasswordTextBox.Focus();
            PasswordTextBox.SelectionStart = PasswordTextBox.Text.Length;
        }
        private void HidePassword()
        {
            ImgShowHide.Source = Imaging.CreateBitmapSourceFromHIcon(Resource.EyeballEnable.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            PasswordTextBox.Visibility = Visibility.Hidden;
            ContentPasswordBox.Visibility = Visibility.Visible;
            ContentPasswordBox.Password = PasswordTextBox.Text;
            ContentPasswordBox.Focus();
            // PasswordBox has no public way to move the caret, so SetSelection places it at the
            // end with a zero-length selection.
            SetSelection(ContentPasswordBox, ContentPasswordBox.Password.Length,0);
        }

        private void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            // Calls PasswordBox's non-public Select method through reflection; if the method is
            // not found, the null-conditional calls make this do nothing.
            passwordBox.GetType()
                ?.GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic)
                ?.Invoke(passwordBox, new object[] { start, length });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ContentPasswordBox.Focus();
        }
        private void CommandBinding_CancelCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CommandBinding_CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the dialog with false, leaving PassWord null.
            this.DialogResult = false;
        }
    }
    public static class SetWindowStartupCenterExtension
    {
        /// <summary>
        /// Makes the window owned by the owner's top-level root window. Once the window's handle
        /// exists, it centres the window over that root window's rectangle and then keeps it inside
        /// the working area of the owner's screen.
        /// </summary>
        public static void SetWindowStartupCenter(this Window window, IntPtr owner)
        {
            NativeMethods.RECT rt;
            var windowHelper = new WindowInteropHelper(window);
            var ptAncestor = NativeMethods.GetAncestor(owner, NativeMethods.GA_ROOT);
            windowHelper.Owner = ptAncestor;
            // The rectangle is read now, in device pixels, and captured by the handler below.
            NativeMethods.GetWindowRect(ptAncestor, out rt);

            // SourceInitialized is the first point where the window has an HwndSource, which
            // provides the DPI transform.
            window.SourceInitialized += (s, e) =>
            {
                int left = rt.left;
                int width = rt.right - rt.left;
                int top = rt.top;
                int height = rt.bottom - rt.top;

                HwndSource source = HwndSource.FromHwnd(windowHelper.Handle);
                if (source == null)
                    return;
                // Converts device pixels to WPF units; at 150% scaling, for example, an owner 1500
                // px wide becomes 1000 units wide.
                System.Windows.Media.Matrix matrix = source.CompositionTarget.TransformFromDevice;
                System.Windows.Point size = matrix.Transform(new System.Windows.Point(width, height));
                System.Windows.Point pos = matrix.Transform(new System.Windows.Point(left, top));

                window.WindowStartupLocation = WindowStartupLocation.Manual;

                //center the window based on parent window's rectangle
                window.Left = pos.X + (size.X - window.ActualWidth) / 2;
                window.Top = pos.Y + (size.Y - window.ActualHeight) / 2;

                //in case the window is out of screen
                var wa = System.Windows.Forms.Screen.FromHandle(owner).WorkingArea;
                System.Windows.Point waPoint = matrix.Transform(new System.Windows.Point(wa.Left, wa.Top));
                // This is the working area's bottom-right corner, not its size.
                System.Windows.Point waSize = matrix.Transform(new System.Windows.Point(wa.Right, wa.Bottom));

                // The right and bottom edges are clamped first, then the left and top, so a window
                // larger than the working area ends up aligned to its top-left corner.
                if (window.Left + window.ActualWidth > waSize.X)
                    window.Left = waSize.X - window.ActualWidth;

                if (window.Top + window.ActualHeight > waSize.Y)
                    window.Top = waSize.Y - window.ActualHeight;

                if (window.Left < waPoint.X)
                    window.Left = waPoint.X;

                if (window.Top < waPoint.Y)
                    window.Top = waPoint.Y;
            };
        }
    }
}
