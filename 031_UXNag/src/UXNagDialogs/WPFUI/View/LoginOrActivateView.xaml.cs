/*
 * Runs a small modal chooser owned by another WPF window. Login sets Options to 1 and Click Here
 * sets it to 2, and each ends the dialog with true; Close and Escape end it with false. The caller
 * reads Options after ShowDialog returns true.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using UXNag.UXNagDialogs.WPFUI.Controls;

namespace UXNag.UXNagDialogs.WPFUI.View
{
    /// <summary>
    /// LoginOrActivateView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginOrActivateView : BaseWindow
    {
        /// <summary>
        /// Stays 0 when the dialog closes without a choice.
        /// </summary>
        public int Options { get; private set; }

        public LoginOrActivateView(BaseWindow view)
        {
            InitializeComponent();
            // WPF throws if the owner window has not been shown yet, so the caller must show that
            // view first.
            Owner = view;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed article path under ServiceEndpoints.VendorKnowledgeBase.
            ProcessStartInfo psi = new ProcessStartInfo(Utils.ServiceEndpoints.VendorKnowledgeBase + "/en/129877");
            Process.Start(psi);
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            Options = 1;
            DialogResult = true;
        }

        private void ClickHereButton_Click(object sender, RoutedEventArgs e)
        {
            Options = 2;
            DialogResult = true;
        }

        private void LoginOrActivateView_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
                DialogResult = false;
        }

        private void LoginOrActivateView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only high contrast that is already on at load is applied here; later changes reach
            // the inherited UserPreferenceChanging handler.
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        private void LoginOrActivateView_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }
    }
    
}
