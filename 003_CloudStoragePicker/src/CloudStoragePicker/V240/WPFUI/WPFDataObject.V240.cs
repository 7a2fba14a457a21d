using System;
using System.Windows.Media;

namespace CloudStoragePicker
{
    public sealed partial class WPFDataObject
    {
        /// <summary>
        /// The data object of a drag out of a V240 list (its items, and the list for a target in
        /// this process).
        /// </summary>
        public WPFDataObject(IntPtr owner, string tempDirectory, V240.WPFUI.IWPFDragSource dragSource)
            : this(owner, tempDirectory, dragSource, () => dragSource.DragItems)
        {
        }

        /// <summary>
        /// Hands the drag image to the shell from the list's window (V240's lists).
        /// </summary>
        internal void InitDrag(Visual visual)
        {
            V240.WPFUI.WpfDragDropHelper.InitDrag(this, visual);
        }
    }
}
