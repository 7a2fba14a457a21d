using System;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// Options for manage files tool ribbon tab buttons
    /// </summary>
    [Flags]
    internal enum ManageFilesOptions
    {
        /// <summary>
        /// These bits can be combined; OR them for SetManageFilesOptions, for example Open|Delete
        /// is 9.
        /// </summary>
        Open = 0x01,
        CopyMoveto = 0x02,
        Rename = 0x04,
        Delete = 0x08
    }
}

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// Options for manage files tool ribbon tab buttons
    /// </summary>
    [Flags]
    internal enum ManageFilesOptions
    {
        /// <summary>
        /// Same bits as the V230 copy; keep the two in step.
        /// </summary>
        Open = 0x01,
        CopyMoveto = 0x02,
        Rename = 0x04,
        Delete = 0x08
    }
}
