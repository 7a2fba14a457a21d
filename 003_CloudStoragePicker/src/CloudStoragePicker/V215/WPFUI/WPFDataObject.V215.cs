using System;

namespace CloudStoragePicker
{
    public sealed partial class WPFDataObject
    {
        /// <summary>
        /// The data object of a drag out of a V215 list.
        /// </summary>
        public WPFDataObject(IntPtr owner, string tempDirectory, V215.WPFUI.IWPFDragSource dragSource)
            : this(owner, tempDirectory, dragSource, () => dragSource.DragItems)
        {
        }
    }
}
