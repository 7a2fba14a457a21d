using System;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// Argument of CheckPreviewChanges: whether the preview's pending changes are dropped (true)
    /// or checked with the user first (false).
    /// </summary>
    public class PreviewChangesEventArgs : EventArgs
    {
        public PreviewChangesEventArgs(bool ignoreChanges)
        {
            IgnoreChanges = ignoreChanges;
        }

        public bool IgnoreChanges { get; private set; }
    }
}
