/*
 * A toggle button that uses PaneButtonAutomationPeer, so automation clients see it as a Button and
 * miss it while collapsed.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public class AutomationPeerToggleButton : ToggleButton
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PaneButtonAutomationPeer(this);
        }
    }
}
