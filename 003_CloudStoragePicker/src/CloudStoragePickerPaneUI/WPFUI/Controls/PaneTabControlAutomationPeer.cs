/*
 * Builds the tab control's automation peer. The usual tab item peers come first, then peers for
 * Button elements found by name in the control's visual tree, so those buttons appear under the
 * tab control. The peer reports the Tab control type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    public class PaneTabControlAutomationPeer : TabControlAutomationPeer
    {
        private List<string> _customButtonChildrenNames;

        /// <summary>
        /// The list is kept as given and its Count is read on every children query, so it must not
        /// be null.
        /// </summary>
        public PaneTabControlAutomationPeer(TabControl owner, List<string> customChildrenNames) : base(owner)
        {
            _customButtonChildrenNames = customChildrenNames;
        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            return System.Windows.Automation.Peers.AutomationControlType.Tab;
        }
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var children = base.GetChildrenCore();
            if (children == null)
            {
                return null;
            }

            if (_customButtonChildrenNames.Count > 0)
            {
                var buttonChildren = new List<AutomationPeer>();

                foreach (var childName in _customButtonChildrenNames)
                {
                    // Unmatched names are skipped, and the list order sets the order of the
                    // appended peers.
                    var item = VisualTreeHelperUtils.FindVisualChild<Button>(Owner, o => o.Name == childName);
                    if (item != null)
                    {
                        var peer = UIElementAutomationPeer.CreatePeerForElement(item);
                        buttonChildren.Add(peer);
                    }
                }

                children.AddRange(buttonChildren);
            }

            return children;
        }
    }
}
