using System.Windows;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for PreviewImageInfoDialog.xaml
    /// </summary>
    public partial class PreviewImageInfoDialog : Window
    {
    }
}
