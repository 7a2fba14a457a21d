/*
 * Code-behind for a pane button derived from ActionPaneCommonButton; its constructor only loads
 * the content defined in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ActionPaneManageFileButton.xaml
    /// </summary>
    public partial class ActionPaneManageFileButton : ActionPaneCommonButton
    {
        public ActionPaneManageFileButton()
        {
            InitializeComponent();
        }
    }
}
