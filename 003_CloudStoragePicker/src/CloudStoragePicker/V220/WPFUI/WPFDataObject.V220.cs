using System;

namespace CloudStoragePicker
{
    public sealed partial class WPFDataObject
    {
        /// <summary>
        /// The data object of a drag out of a V220 list.
        /// </summary>
        public WPFDataObject(IntPtr owner, string tempDirectory, V220.WPFUI.IWPFDragSource dragSource)
            : this(owner, tempDirectory, dragSource, () => dragSource.DragItems)
        {
        }
    }
}
