using System.Runtime.CompilerServices;
using System.Windows;
using UXNag.UXNagBanner.WPFUI.ViewModel;

namespace UXNag.UXNagDialogs.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ExternalLoginDialog.xaml
    /// </summary>
    public partial class ExternalLoginDialog : BaseWindow
    {
        // Constructor
        public ExternalLoginDialog(Window parentWindow)
        {
			// Initialize components, and set the position of the window to the center of the parent window.
            InitializeComponent();
            Owner = parentWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Reports false to the ShowDialog caller. Because the button is IsCancel, Escape also ends
        /// here.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
