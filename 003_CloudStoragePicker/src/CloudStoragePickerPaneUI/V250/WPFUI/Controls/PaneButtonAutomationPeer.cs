/*
 * Automation peer shared by the pane's button classes: it reports every owner as a Button control
 * type and hides collapsed owners from the control view.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public class PaneButtonAutomationPeer : ButtonBaseAutomationPeer
    {
        public PaneButtonAutomationPeer(ButtonBase owner)
            : base(owner)
        {
        }

        protected override bool IsControlElementCore()
        {
            // Only Collapsed removes the owner; a Hidden or Visible owner still counts as a
            // control element and returns true.
            bool isControlElement = !(Owner.Visibility == Visibility.Collapsed);
            return isControlElement;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }
    }
}
