using System;

namespace CloudStoragePicker
{
    public sealed partial class WPFDataObject
    {
        /// <summary>
        /// The data object of a drag out of a V250/V260 list (its items, and the list, its
        /// version's IWPFDragSource, for a target in this process).
        /// </summary>
        public WPFDataObject(IntPtr owner, string tempDirectory, CloudStoragePickerPaneUI.FilePaneListViewCore dragSource)
            : this(owner, tempDirectory, dragSource, () => dragSource.DragItems)
        {
        }
    }
}
