/*
 * Holds small shared file-pane types: a name-validation result, a set of combinable manage-file
 * options, and a struct pairing a folder with its parent list.
 */
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    internal enum ValidateNameError
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero value matches no member.
        /// </summary>
        AvailableFileName = 1,
        DuplicateFileName,
        InvaildFileName,
        EmptyFileName
    }

    [Flags]
    internal enum ManageFilesOptions
    {
        /// <summary>
        /// The values are powers of two, so they combine bitwise; for example Open | Rename is 5.
        /// </summary>
        Open = 1,
        CopyMoveto = 2,
        Rename = 4,
        Delete = 8
    }



    public struct PreLoadingFolderParents
    {
        public WpfCloudFolder folder;
        public List<WpfCloudFolder> parentsList; 
    }


}
