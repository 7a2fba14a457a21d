using System;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Arguments of the action pane's check for unsaved preview changes (CheckPreviewChanges);
    /// no raiser reads more than the sender yet.
    /// </summary>
    public class PreviewChangesEventArgs : EventArgs
    {
    }
}
