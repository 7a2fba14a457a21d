/*
 * Shows a modal logout-confirmation window that can be owned by a native window handle. That
 * handle is set as the interop owner before InitializeComponent. InitDatacontext binds a view
 * model that receives this window and the callback. ShowNagDialog then disables the native owner
 * and shows the window modally. While loaded, the window follows system accessibility changes for
 * high contrast, can be dragged by a left-button press, and closes on Escape.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using UXNag.UXNagBanner.WPFUI.Controls;
using UXNag.UXNagBanner.WPFUI.ViewModel;
using UXNag.Utils;

namespace UXNag.UXNagBanner.WPFUI.View
{
    /// <summary>
    /// Interaction logic for LogoutConfirmView.xaml
    /// </summary>
    public partial class LogoutConfirmView : BaseWindow
    {
        private IntPtr _parent;

        public LogoutConfirmView(IntPtr parent)
        {
            _parent = parent;
            // A zero handle means no owner, and the window then shows unowned.
            if (_parent != IntPtr.Zero)
            {
                var interopHelper = new WindowInteropHelper(this);
                interopHelper.Owner = parent;
            }
            InitializeComponent();
        }

        public void InitDatacontext(IWpfCallback callback)
        {
            var dataContext = new LogoutConfirmViewModel(this, callback);
            DataContext = dataContext;
        }

        public bool? ShowNagDialog()
        {
            var hwnd = new WindowInteropHelper(this).Owner;
            if (hwnd != IntPtr.Zero)
            {
                // Disabling the native owner keeps it from taking input while this dialog is open.
                NativeMethods.EnableWindow(hwnd, false);
            }
            return ShowDialog();
        }

        private void LogoutConfirmView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove moves the whole window while the left button stays down, so any press on
            // the window surface can reposition it.
            DragMove();
        }

        private void LogoutConfirmView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Setting DialogResult closes the modal window, so ShowNagDialog returns true.
                // Handled stops further processing of the key.
                DialogResult = true;
                e.Handled = true;
            }
        }

        private void LogoutConfirmView_Loaded(object sender, RoutedEventArgs e)
        {
            // Add handler 
            Microsoft.Win32.SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        private void LogoutConfirmView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Remove handler
            Microsoft.Win32.SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }
    }
}
