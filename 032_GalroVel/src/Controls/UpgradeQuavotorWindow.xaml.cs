using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GalroVel.Controls
{
    /// <summary>
    /// Tells a user without Pro that the feature needs an upgrade; Upgrade opens the upgrade or
    /// buy page the main program passed in.
    /// </summary>
    public partial class UpgradeQuavotorWindow : Window
    {
        private readonly string _upgradeOrBuyUri;

        public UpgradeQuavotorWindow(BitmapSource image, string summary, string upgradeOrBuyUri)
        {
            InitializeComponent();
            summaryImage.Source = image;
            summaryText.Text = summary;
            _upgradeOrBuyUri = upgradeOrBuyUri;
            upgradeButton.IsEnabled = !string.IsNullOrEmpty(upgradeOrBuyUri);
        }

        private void Upgrade_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(_upgradeOrBuyUri) { UseShellExecute = true });
            DialogResult = true;
        }
    }
}
