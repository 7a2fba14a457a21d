using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI.View.ActionPane
{
    public class ActionPaneViewAutomationPeer : UserControlAutomationPeer
    {
        public ActionPaneViewAutomationPeer(UserControl owner) : base(owner)
        {
        }

        /// <summary>
        /// Reports a fixed, non-localized control type name to UI Automation clients instead of the
        /// default user control type.
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            return "ActionPaneView";
        }
    }

    public class ActionPaneViewBase : ViewBase
    {
        public ActionPaneViewBase()
        {
        }
    }
}
