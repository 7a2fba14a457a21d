using System;
using System.Collections.Generic;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    public class WpfCloudNavigateEventArgs : EventArgs
    {
        public WpfCloudNavigateEventArgs(WpfCloudFolder folder)
        {
            this.Folder = folder;
            this.History = null;
        }

        public WpfCloudFolder Folder { get; private set; }
        public List<WpfCloudFolder> ParentsList { get; set; }
        public WpfCloudFolder[] History { get; set; }
    }

    public class WpfCloudUpdateEventArgs : EventArgs
    {
        public WpfCloudUpdateEventArgs(WpfCloudFolder folder)
        {
            this.Folder = folder;
            this.OriginalFolder = folder;
            this.IsAnimated = false;
            this.SelectedItemIds = null;
            this.ScrollToFirstIfNonSelected = false;
            this.IsCompleted = false;
        }

        public WpfCloudFolder Folder { get; private set; }
        public WpfCloudFolder OriginalFolder { get; set; }
        public bool IsAnimated { get; set; }
        public string[] SelectedItemIds { get; set; }
        public bool ScrollToFirstIfNonSelected { get; set; }
        public bool IsCompleted { get; set; }


    }

    public class WpfCloudSearchEventArgs: EventArgs
    {
        public WpfCloudSearchEventArgs(WpfCloudFolder folder)
        {
            this.Folder = folder;
        }

        public WpfCloudSearchEventArgs()
        {
        }

        public WpfCloudFolder Folder { get; private set; }
        public CloudStorageService.SearchResult SearchResult { get; set; }
        public bool IsSearchAgainAction { get; set; }
    }
}
