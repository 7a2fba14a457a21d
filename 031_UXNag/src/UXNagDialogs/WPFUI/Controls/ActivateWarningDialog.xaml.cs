using System.Windows;
using System.Windows.Interop;
using UXNag.Utils;
using UXNag.UXNagDialogs.WPFUI.View;

namespace UXNag.UXNagDialogs.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ActivateWarningDialog.xaml
    /// </summary>
    public partial class ActivateWarningDialog : BaseWindow
    {
        // Constructor
        public ActivateWarningDialog(ActivateLicenseView view)
        {
			// Initialize components, and set the position of the window to the center of the parent window.
            InitializeComponent();
            // Owner has to be set before the window is shown so that CenterOwner can place it over
            // the activation view.
            Owner = view;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Setting DialogResult closes the window; this only works while the window is shown with
        /// ShowDialog.
        /// </summary>
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // In highcontrast theme, This dialog will keep high contrast when user open a new dialog.
            Microsoft.Win32.SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        private void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Remove handler
            Microsoft.Win32.SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        /// <summary>
        /// Escape closes with true, the same result as OK, so the caller sees one outcome however
        /// the dialog is dismissed.
        /// </summary>
        private void ActivateWarningDialog_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
                DialogResult = true;
        }
    }
}
