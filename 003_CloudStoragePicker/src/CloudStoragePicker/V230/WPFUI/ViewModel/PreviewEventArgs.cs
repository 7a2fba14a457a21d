using System;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// Argument of CheckPreviewChanges: the preview asks whether its changes may be dropped.
    /// </summary>
    public class PreviewChangesEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Argument of IsExpandedChanges: the expanded state of a preview part changed.
    /// </summary>
    public class ExpandChangesEventArgs : EventArgs
    {
    }
}
