using System;

namespace CloudStoragePicker
{
    public sealed partial class WPFDataObject
    {
        /// <summary>
        /// The data object of a drag out of a V230 list (its items, and the list for a target in
        /// this process).
        /// </summary>
        public WPFDataObject(IntPtr owner, string tempDirectory, V230.WPFUI.IWPFDragSource dragSource)
            : this(owner, tempDirectory, dragSource, () => dragSource.DragItems)
        {
        }
    }
}
