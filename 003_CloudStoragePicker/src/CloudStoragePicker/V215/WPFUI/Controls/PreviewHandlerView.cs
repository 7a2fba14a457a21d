using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
    /// <summary>
    /// The action pane's preview area. The host draws the preview (its preview handler) in this
    /// area and keeps the previewed file's changes; the area asks the host to save or drop them.
    /// </summary>
    public class PreviewHandlerView : ContentControl
    {
        public PreviewHandlerView()
        {
            Focusable = true;
        }

        public IWpfCallback WpfCallback { get; set; }

        public IntPtr Owner { get; set; }

        /// <summary>
        /// The preview is about to go: the host saves its pending changes (asking the user as it
        /// keeps them).
        /// </summary>
        public void CheckPreviewChanges()
        {
            if (WpfCallback != null)
                WpfCallback.OnSavePreviewChanges(new PreviewSaveData());
        }

        /// <summary>
        /// The preview's pending changes are dropped.
        /// </summary>
        public void IgnorePreviewChanges()
        {
            if (WpfCallback != null)
                WpfCallback.OnIgnorePreviewChanges();
        }

        /// <summary>
        /// Moves keyboard focus into the preview.
        /// </summary>
        public void TabIntoPreviewHandlerView()
        {
            Focus();
            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
    }
}
