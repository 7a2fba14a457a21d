using System;
using System.Windows.Controls.Primitives;

namespace CloudStoragePicker
{
    /// <summary>
    /// A switch of the action pane (a version's ToggleSlider) for an action such as encrypt or
    /// resize: the host is told each change of its state, and switching it on opens the action's
    /// setting page (where it has one).
    /// </summary>
    public static class ActionPaneSwitch
    {
        public static T Join<T>(T button, Action<bool> stateChanged, Action openSetting) where T : ToggleButton
        {
            if (button == null)
                return null;
            button.Checked += (sender, e) =>
            {
                stateChanged(true);
                if (openSetting != null)
                    openSetting();
            };
            button.Unchecked += (sender, e) => stateChanged(false);
            return button;
        }
    }
}
