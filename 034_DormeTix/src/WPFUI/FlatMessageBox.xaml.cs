/*
 * Builds a flat yes/no or single-button confirmation dialog, and helps place WPF windows over
 * native owner windows. Callers use the static ShowDialog overloads. Each builds the dialog
 * through a chain of constructors: placement first, then text, icon and button visibility, then
 * optional captions. It centers the dialog over a native owner handle when one is given and turns
 * the modal result into a bool. SetWindowStartupCenterExtension reads the owner's rectangle at
 * call time and applies the position once the window has a handle, converting device pixels to WPF
 * units and keeping the dialog inside the monitor's working area.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Controls;
using DormeTix.WPFUI.View;


namespace DormeTix.WPFUI
{
    /// <summary>
    /// Interaction logic for FlatMessageBox.xaml
    /// </summary>
    public partial class FlatMessageBox : BaseWindow
    {
        public FlatMessageBox()
        {
            InitializeComponent();

            // With a loaded main window the dialog centers on it; otherwise it centers on the
            // screen. The static ShowDialog may override this with a native owner.
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
            {

                Owner = System.Windows.Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private FlatMessageBox(string content, ImageSource icon, bool yesnoButtons = true) : this()
        {
            this.DialogTitle.Text = content;
            this.DialogIcon.Source = icon;
            // Passing false hides the No button, leaving a single Yes button.
            if (yesnoButtons == false)
            {
                this.ButtonNo.Visibility = Visibility.Collapsed;
            }
        }

        private FlatMessageBox(string title, ImageSource icon, String acceptButtonText, String cancelButtonText, bool yesnoButtons) : this(title, icon, yesnoButtons)
        {
            // Null or empty text keeps the captions defined in XAML.
            if (String.IsNullOrEmpty(acceptButtonText) == false)
            {
                ButtonYes.Content = acceptButtonText;
            }

            if (String.IsNullOrEmpty(cancelButtonText) == false)
            {
                ButtonNo.Content = cancelButtonText;
            }
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return this
            // value.
            this.DialogResult = true;
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts as Yes and Escape as No; all other keys are ignored.
            switch (e.Key)
            {
                case Key.Return:
                    ButtonYes_Click(null, null);
                    break;

                case Key.Escape:
                    ButtonNo_Click(null, null);
                    break;
            }
        }


        public static bool ShowDialog(IntPtr owner, string title, ImageSource icon)
        {
            FlatMessageBox msgBox = new FlatMessageBox(title, icon, true);

            // An owner of IntPtr.Zero keeps the placement chosen by the default constructor.
            if (owner != IntPtr.Zero)
            {
                msgBox.SetWindowStartupCenter(owner);
            }

            // GetValueOrDefault turns a window closed without a button press (null) into false, so
            // only Yes returns true.
            return msgBox.ShowDialog().GetValueOrDefault();
        }

        public static bool ShowDialog(IntPtr owner, string title, ImageSource icon, String acceptButtonText, String cancelButtonText, bool yesnoButtons)
        {
            FlatMessageBox msgBox = new FlatMessageBox(title, icon, acceptButtonText, cancelButtonText, yesnoButtons);

            if (owner != IntPtr.Zero)
            {
                msgBox.SetWindowStartupCenter(owner);
            }

            return msgBox.ShowDialog().GetValueOrDefault();
        }

        private void FlatMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging += new UserPreferenceChangingEventHandler(UserPreferenceChanging);
            if (SystemParameters.HighContrast)
                SetHighContrastTheme(SystemParameters.HighContrast);
        }
    }

    public static class SetWindowStartupCenterExtension
    {
        public static void SetWindowStartupCenter(this System.Windows.Window window, IntPtr owner)
        {
            NativeMethods.RECT rect;
            var helper = new WindowInteropHelper(window);

            // Flag 2 (GA_ROOT) walks up to the top-level window. A child control handle therefore
            // still centers the dialog on its whole window, and that window becomes the dialog's
            // native owner.
            var parentHandle = NativeMethods.GetAncestor(owner, 2);
            helper.Owner = parentHandle;

            // The owner rectangle is read now, in device pixels, and used later when the handler
            // runs.
            NativeMethods.GetWindowRect(parentHandle, out rect);

            // Positioning waits for SourceInitialized because the window's HwndSource and its DPI
            // transform exist only once the window has a handle.
            window.SourceInitialized += (object o, EventArgs e) =>
            {
                var parentX = rect.left;
                var parentWidth = rect.right - rect.left;
                var parentY = rect.top;
                var parentHeight = rect.bottom - rect.top;

                // This is the dialog's own HwndSource; if it is null, the startup location is left
                // as it was.
                var parentSource = HwndSource.FromHwnd(helper.Handle);

                if (parentSource == null)
                    return;

                // some windows alter dpi for some child windows
                // 
                // at this moment we know position provided by function GetParent represents position properly,
                // when the window has already calculated its dpi (window loaded)
                // but we don't know rendering size like ActualWidth and ActualHeight which we need to calculate Top and Left properly,
                // therefor we need another source to know window size while loading without calculated dpi factor math
                // Matrix transformation object represents dpi factor affecting as affine transformation with
                // M11 = horizontal dpi factor affection, M22 = vertical dpi factor affection

                // transform rendering size like ActualWidth and ActualHeight into visible space,
                // reflecting window dpi factors
                var sourceTransform = parentSource.CompositionTarget.TransformFromDevice;
                var realSize = sourceTransform.Transform(new System.Windows.Point(parentWidth, parentHeight));
                // Example at 150% DPI: an owner rectangle from 100,100 to 900,700 becomes size
                // 533.3x400 at 66.7,66.7, and a 300-wide dialog gets Left = 66.7 + (533.3 - 300) /
                // 2 = 183.3.
                var realLeft = sourceTransform.Transform(new System.Windows.Point(parentX, parentY));

                // Manual is required; otherwise WPF would replace the computed Left and Top with
                // its own startup placement.
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                window.Left = realLeft.X + (realSize.X - window.ActualWidth) / 2;
                window.Top = realLeft.Y + (realSize.Y - window.ActualHeight) / 2;

                // The working area of the monitor that holds the owner, which excludes taskbars,
                // in device pixels like the owner rectangle.
                var retangle = System.Windows.Forms.Screen.FromHandle(owner).WorkingArea;

                // transform rectangle size into visible space, like realSize
                var realRetangleBottomRight = sourceTransform.Transform(new System.Windows.Point(retangle.Right, retangle.Bottom));
                var realRetangleTopLeft = sourceTransform.Transform(new System.Windows.Point(retangle.Left, retangle.Top));


                // Right and bottom are clamped first and left and top last, so a dialog larger
                // than the working area ends up aligned to its top-left corner.
                if (window.Left + window.ActualWidth > realRetangleBottomRight.X)
                {
                    window.Left = realRetangleBottomRight.X - window.ActualWidth;
                }

                if (window.Top + window.ActualHeight > realRetangleBottomRight.Y)
                {
                    window.Top = realRetangleBottomRight.Y - window.ActualHeight;
                }

                if (window.Left < realRetangleTopLeft.X)
                {
                    window.Left = realRetangleTopLeft.X;
                }

                if (window.Top < realRetangleTopLeft.Y)
                {
                    window.Top = realRetangleTopLeft.Y;
                }
            };
        }
    }
}
