/*
 * A button whose automation peer is a PaneButtonAutomationPeer, so a collapsed instance drops out
 * of the control view.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public class AutomationPeerButton : Button
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PaneButtonAutomationPeer(this);
        }
    }
}
