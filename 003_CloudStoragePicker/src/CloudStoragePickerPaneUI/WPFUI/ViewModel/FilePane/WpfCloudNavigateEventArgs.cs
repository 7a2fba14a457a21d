using System;
using System.Collections.Generic;
using CloudStoragePickerPaneUI.WPFUI.Model;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The cloud page's navigator going to a folder: the folder, the folders above it (for the
    /// tree) and the back history to show in the breadcrumb (null: built from the folder).
    /// </summary>
    public class WpfCloudNavigateEventArgs : EventArgs
    {
        public WpfCloudNavigateEventArgs(WpfCloudFolder folder)
        {
            Folder = folder;
        }

        public WpfCloudFolder Folder { get; private set; }
        public List<WpfCloudFolder> ParentsList { get; set; }
        public WpfCloudFolder[] History { get; set; }
    }

    /// <summary>
    /// A folder listed anew: the entries to select when shown (null: none) and whether the
    /// listing has ended.
    /// </summary>
    public class WpfCloudUpdateEventArgs : EventArgs
    {
        public WpfCloudUpdateEventArgs(WpfCloudFolder folder)
        {
            Folder = folder;
        }

        public WpfCloudFolder Folder { get; private set; }
        public string[] SelectedItemIds { get; set; }
        public bool IsCompleted { get; set; }
    }

    /// <summary>
    /// A search of a folder, shown as the search results folder.
    /// </summary>
    public class WpfCloudSearchEventArgs : EventArgs
    {
        public WpfCloudSearchEventArgs(WpfCloudFolder folder)
        {
            Folder = folder;
        }

        public WpfCloudFolder Folder { get; private set; }
        public bool IsSearchAgainAction { get; set; }
    }
}
