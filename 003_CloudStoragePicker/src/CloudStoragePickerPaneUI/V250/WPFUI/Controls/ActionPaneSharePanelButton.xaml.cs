/*
 * Code-behind for another pane button derived from ActionPaneCommonButton; like its sibling
 * buttons, construction only loads the XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ActionPaneSharePanelButton.xaml
    /// </summary>
    public partial class ActionPaneSharePanelButton : ActionPaneCommonButton
    {
        public ActionPaneSharePanelButton()
        {
            InitializeComponent();
        }
    }
}
