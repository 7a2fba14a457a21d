using System;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// What the V250 and WPFUI cloud pages (FilePaneCloudViewModelCore) use of an entry of their
    /// version's model (its WpfCloudEntry): the picker entry, its paths, what may be done with it
    /// and its rename.
    /// </summary>
    public interface ICloudPageEntry
    {
        IPickerEntry Entry { get; }

        Picker Picker { get; }

        string FullPath { get; }

        string SystemPath { get; }

        bool IsFake { get; }

        bool IsEditingNameMode { get; set; }

        bool SupportDelete { get; }

        bool SupportRename { get; }

        bool SupportCopy { get; }

        bool SupportMove { get; }

        bool SupportEdit { get; }

        bool SupportPrint { get; }

        bool SupportShareLink { get; }

        Task Rename(IntPtr owner, string newFileName);
    }

    /// <summary>
    /// A folder of a cloud page's model (its WpfCloudFolder): the picker folder, whether it holds
    /// a search's results, what may be made in it, and the jobs the page and its navigator run on it.
    /// </summary>
    public interface ICloudPageFolder<TFolder> : ICloudPageEntry
    {
        IPickerFolder PickerFolder { get; }

        bool IsSearchFolder { get; }

        string SearchName { get; }

        bool SupportNewFolder { get; }

        bool IsListed { get; }

        bool IsSameFolder(TFolder folder);

        Task<TFolder> CreateFolder(string folderName);

        Task SearchAsync(string searchName, SearchOptions searchOptions, CancellationToken cancellationToken);
    }

    /// <summary>
    /// A row of a cloud page's folder tree (its version's WpfTreeEntry): the item it shows.
    /// </summary>
    public interface ICloudTreeEntry
    {
        UIObject InnerUIObject { get; }

        bool IsEditingNameMode { get; set; }
    }

    /// <summary>
    /// A cloud page's file list (its version's CloudListViewControl) as the page's model uses it
    /// beside its ListBox members: the selection and the folder handed on, the view and columns.
    /// </summary>
    public interface ICloudPageList<TEntry, TView, TColumns>
    {
        TEntry PreviewItem { get; }

        DownloadList CreateDownloadListForAllEntries();

        DownloadList CreateDownloadListForSelectedLinkFile();

        void AddCurrentFolderToRecent();

        void ChangeView(TView view);

        void ShowColumn(TColumns column, bool isShow);
    }

    /// <summary>
    /// A root row of a cloud page's folder tree (its version's WpfRootPickerEntry): a place.
    /// </summary>
    public interface ICloudPageRootEntry
    {
        IPickerEntry PickerEntry { get; }
    }

    /// <summary>
    /// What a cloud page drives of its breadcrumb (both versions' IFilePaneBreadcrumbViewModel
    /// extend it): the list it shows in, built from the folder shown or from the trail back to
    /// it, and its tooltip.
    /// </summary>
    public interface ICloudPageBreadcrumb<TFolder> where TFolder : class
    {
        /// <summary>
        /// First list to use when navigating
        /// </summary>
        ListBox NavigateListBox
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the breadcrumb from a folder array, as opposed to the single-folder overload
        /// below.
        /// </summary>
        void CreateBreadcrumbByWpfCloudFolderArray(TFolder[] history);

        void CreateBreadcrumbByWpfCloudFolder(TFolder wpfFolder);

        void UpdateBreadcrumbBarToolTip();

        /// <summary>
        /// Breadcrumb navigation entry points; the keyboard handlers below act on NavigateListBox.
        /// </summary>
        void ClickNavigateItemExecuteAction(WpfNavigateEntry<TFolder> entry);
    }
}
