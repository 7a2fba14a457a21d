/*
 * Automation peer for a tab control that reports the Tab control type and adds peers for named
 * buttons after the normal tab-item children. The names come from the constructor list. Each
 * GetChildrenCore call searches the owner's visual tree for those buttons again, in list order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using static CloudStoragePickerPaneUI.V250.WPFUI.Controls.VisualTreeHelperUtils;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public class PaneTabControlAutomationPeer : TabControlAutomationPeer
    {
        private List<string> _customButtonChildrenNames;

        public PaneTabControlAutomationPeer(System.Windows.Controls.TabControl owner, List<string> customChildrenNames)
             : base(owner)
        {
            _customButtonChildrenNames = customChildrenNames;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Tab;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = base.GetChildrenCore();
            if (children == null)
            {
                // A null base list is returned as is, so no custom button peers are added in that
                // case.
                return null;
            }
            if (_customButtonChildrenNames.Count > 0)
            {
                List<AutomationPeer> customChildren = new List<AutomationPeer>();
                foreach (string childName in _customButtonChildrenNames)
                {
                    // Takes the first Button under the owner whose Name matches; a name with no
                    // match is skipped without error.
                    Button child = FindVisualChild<Button>(Owner, (o) => { return o.Name == childName; });
                    if (child == null)
                    {
                        continue;
                    }
                    AutomationPeer childPeer = UIElementAutomationPeer.CreatePeerForElement(child);
                    customChildren.Add(childPeer);
                }
                // Custom peers go after the base children, so two tabs and one found button give
                // three children, with the button last.
                children.AddRange(customChildren);
            }

            return children;
        }
    }
}
