/*
 * Gives pane buttons and toggle buttons a shared UI Automation peer. Both button subclasses return
 * PaneButtonAutomationPeer, which reports a Custom control type and uses its own class name as the
 * localized type string. It also drops the owner from the control view while the owner is
 * collapsed.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    public class AutomationPeerButton : Button
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PaneButtonAutomationPeer(this);
        }
    }

    public class AutomationPeerToggleButton : ToggleButton
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PaneButtonAutomationPeer(this);
        }
    }

    public class PaneButtonAutomationPeer : ButtonBaseAutomationPeer
    {
        public PaneButtonAutomationPeer(ButtonBase owner) : base(owner)
        {
        }

        /// <summary>
        /// Hidden buttons that are not collapsed still count as control elements; only Collapsed
        /// removes them.
        /// </summary>
        protected override bool IsControlElementCore()
        {
            return Owner.Visibility != Visibility.Collapsed;
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return nameof(PaneButtonAutomationPeer);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
