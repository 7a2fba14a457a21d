using System;
using System.Collections.Generic;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Manage File Options, default is Open|Rename|Delete
    /// </summary>
    [Flags]
    internal enum ManageFilesOptions
    {
        /// <summary>
        /// Each option is its own bit so options can be OR-ed, for example Open | Rename | Delete =
        /// 0x000D, the default named above.
        /// </summary>
        Open = 0x0001,
        CopyMoveto = 0x0002,
        Rename = 0x0004,
        Delete = 0x0008
    }
    /// <summary>
    /// Pairs a folder with its chain of parent folders so the tree can expand each ancestor before
    /// selecting the folder.
    /// </summary>
    public struct PreLoadingFolderParents
    {
        public WpfCloudFolder folder;
        public List<WpfCloudFolder> parentsList;
    }

    /// <summary>
    /// Represents validation error types.
    /// </summary>
    internal enum ValidateNameError
    {
        /// Avialable folder name
        AvailableFileName = 1,
        /// Duplicated folder name or files folder name
        DuplicateFileName = 2,
        /// Contain Invalid Character
        InvaildFileName = 3,
        /// Folder name or files folder name is empty or start with dot
        EmptyFileName = 4
    }
}
