using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Arguments of the action pane's expanded-state change (IsExpandedChanges); no raiser reads
    /// more than the sender yet.
    /// </summary>
    public class ExpandChangesEventArgs : EventArgs
    {
    }
}
