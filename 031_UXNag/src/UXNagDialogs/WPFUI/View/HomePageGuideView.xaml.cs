/*
 * Runs a modal guide window laid over a native parent window and sized to the parent's frame
 * bounds in WPF units. Before any XAML is loaded, it switches the thread's UI culture to the
 * installed UI language. Select Files, Enter and Space give a true result, while Close and Escape
 * give false. After the dialog closes, the caller can read IsNotShowChecked. When the parent is
 * maximized, the Loaded handler moves the visible language-specific intro icon 9 units up.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using UXNag.UXNagDialogs.WPFUI.Controls;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;

namespace UXNag.UXNagDialogs.WPFUI.View
{
    public partial class HomePageGuideView : BaseWindow
    {
        /// <summary>
        /// Stays IntPtr.Zero when constructed without a parent, and Loaded still passes it to
        /// IsMaximized.
        /// </summary>
        private IntPtr _parent;
        public HomePageGuideView(IntPtr parent)
        {
            if (parent != IntPtr.Zero)
            {
                var noOwnerHelper = new WindowInteropHelper(this);
                noOwnerHelper.Owner = parent;
                _parent = parent;
                WindowStartupLocation = WindowStartupLocation.Manual;
                NativeMethods.RECT rect;
                NativeMethods.DwmGetWindowAttribute(parent, (int)NativeMethods.DwmWindowAttribute.DWMWA_EXTENDED_FRAME_BOUNDS, out rect, Marshal.SizeOf(typeof(NativeMethods.RECT)));
                // Example: at 120 DPI the factor is 0.8, so a frame 1200 pixels wide becomes a
                // Width of 960.
                double dpiFactor = 96.0 / UIFeature.DPI;
                Left = rect.left * dpiFactor;
                Top = rect.top * dpiFactor;
                Width = (rect.right - rect.left) * dpiFactor;
                Height = (rect.bottom - rect.top) * dpiFactor;
                ShowInTaskbar = false;
            }
            // The culture switch comes before the view model and InitializeComponent so that both
            // see it. It is not restored when the window closes, so later code on this thread
            // keeps this language.
            int uiLanguageID = RegeditOperationForWPF.GetQuavoTorInstalledUILangID();
            // new CultureInfo throws for an LCID the system does not know.
            if (uiLanguageID != Thread.CurrentThread.CurrentUICulture.LCID)
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiLanguageID);
            var viewModel = new HomePageGuideViewModel();
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// IsChecked is a nullable bool, and the indeterminate state (null) counts as unchecked.
        /// </summary>
        public bool IsNotShowChecked()
        {
            var isChecked = NotShowAgainCheckBox.IsChecked;
            return isChecked != null && (bool)isChecked;
            
        }

        #region control click events
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void SelectFilesButton_Click(object sender, RoutedEventArgs e)
        {
            // The true result means the Select Files choice, the same result Enter and Space give.
            DialogResult = true;
        }
        #endregion
        #region Window event Handle
        private void HomePageGuideView_Loaded(object sender, RoutedEventArgs e)
        {
            bool isMaximized = NativeMethods.IsMaximized(_parent);
            if (isMaximized)
            {
                // Only the first visible icon in this order is moved up by 9, so at most one icon
                // changes.
                if (EnHomeIntroIcon.Visibility.Equals(Visibility.Visible))
                {
                    Thickness margin = EnHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    EnHomeIntroIcon.Margin = margin;
                }
                else if (EsHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = EsHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    EsHomeIntroIcon.Margin = margin;
                }
                else if (FrHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = FrHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    FrHomeIntroIcon.Margin = margin;
                }
                else if (ItHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = ItHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    ItHomeIntroIcon.Margin = margin;
                }
                else if (JpHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = JpHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    JpHomeIntroIcon.Margin = margin;
                }
                else if (MxHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = MxHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    MxHomeIntroIcon.Margin = margin;
                }
                else if (NlHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = NlHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    NlHomeIntroIcon.Margin = margin;
                }
                else if (ZhHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = ZhHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    ZhHomeIntroIcon.Margin = margin;
                }
                else if (BrHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = BrHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    BrHomeIntroIcon.Margin = margin;
                }
                else if (DeHomeIntroIcon.Visibility == Visibility.Visible)
                {
                    Thickness margin = DeHomeIntroIcon.Margin;
                    margin.Top -= 9;
                    DeHomeIntroIcon.Margin = margin;
                }
            }
            // Only high contrast that is already on at load is applied here; later changes reach
            // the inherited handler.
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }
        private void HomePageGuideView_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        private void HomePageGuideView_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.System is reported for Alt combinations and F10; marking it handled stops
            // further WPF handling of those keys in this window.
            if (e.Key == Key.Escape)
                DialogResult = false;
            else if (e.Key == Key.Return || e.Key == Key.Space)
                DialogResult = true;
            else if (e.Key == Key.System)
                e.Handled = true;
        }

        #endregion
    }
}
