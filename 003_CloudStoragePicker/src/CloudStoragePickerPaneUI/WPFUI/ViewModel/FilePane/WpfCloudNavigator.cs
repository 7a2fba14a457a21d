using System;
using System.Collections.Generic;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.Properties;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Bit flags, so options combine, for example Open | Rename is 5. New members must use unused
    /// powers of two.
    /// </summary>
    [Flags]
    internal enum ManageFilesOptions
    {
        Open = 1,
        CopyMoveto = 2,
        Rename = 4,
        Delete = 8
    }

    /// <summary>
    /// Values start at 1, so the default value 0 is not a valid result.
    /// </summary>
    internal enum ValidateNameError
    {
        /// <summary>
        /// Only AvailableFileName means the name can be used; every other value is a reason to
        /// refuse it.
        /// </summary>
        AvailableFileName = 1, //Available file or folder
        DuplicateFileName = 2,
        InvaildFileName = 3,
        EmptyFileName = 4
    }
    /// <summary>
    /// Cloud Navigator Event Interface
    /// </summary>
    internal interface IWpfCloudPreNavigateEvent
    {
        /// <summary>
        /// Raised before navigation takes place, so handlers can react ahead of the folder change.
        /// </summary>
        event EventHandler<WpfCloudNavigateEventArgs> WpfCloudPreNavigateEvent;
    }
    /// <summary>
    /// Cloud Nagigator Event Handler Interface
    /// </summary>
    internal interface IWpfCloudPreNavigateEventHandler
    {
        void WpfCloudPreNavigateEventHandler( object sender, WpfCloudNavigateEventArgs arg );
    }
    /// <summary>
    /// Cloud Navigator Event Interface
    /// </summary>
    internal interface IWpfCloudNavigateEvent
    {
        /// <summary>
        /// Raised for navigation itself, as opposed to the pre-navigate event.
        /// </summary>
        event EventHandler<WpfCloudNavigateEventArgs> WpfCloudNavigateEvent;
    }
    /// <summary>
    /// Cloud Nagigator Event Handler Interface
    /// </summary>
    internal interface IWpfCloudNavigateEventHandler
    {
        void WpfCloudNavigateEventHandler( object sender, WpfCloudNavigateEventArgs arg );
    }
    /// <summary>
    /// Cloud Search Event Interface
    /// </summary>
    internal interface IWpfCloudSearchEvent
    {
        event EventHandler<WpfCloudSearchEventArgs> WpfCloudSearchEvent;
    }
    /// <summary>
    /// Cloud Search Event Handler Interface
    /// </summary>
    internal interface IWpfCloudSearchEventHandler
    {
        void WpfCloudSearchEventHandler( object sender, WpfCloudSearchEventArgs arg );
    }
    /// <summary>
    /// Cloud Update Event Interface
    /// </summary>
    internal interface IWpfCloudUpdateEvent
    {
        event EventHandler<WpfCloudUpdateEventArgs> WpfCloudUpdateEvent;
    }
    /// <summary>
    /// Cloud Update Event Handler Interface
    /// </summary>
    internal interface IWpfCloudUpdateEventHandler
    {
        void WpfCloudUpdateEventHandler( object sender, WpfCloudUpdateEventArgs arg );
    }

    /// <summary>
    /// Pairs a folder with its parent chain, for example to preload the tree path above that
    /// folder. As a struct it is copied on assignment, but the list inside it is shared by all
    /// copies.
    /// </summary>
    public struct PreLoadingFolderParents
    {
        public WpfCloudFolder folder;
        public List<WpfCloudFolder> parentsList;
    }

    /// <summary>
    /// The cloud page's navigator (see CloudPageNavigator) over this version's folders; the page's
    /// parts follow it through its events. This version's actions go as CloudNavigatorCore's: an
    /// explicit refresh lists the folder anew as a refresh does.
    /// </summary>
    public class WpfCloudNavigator : CloudPageNavigator<WpfCloudFolder, WpfCloudNavigateEventArgs, WpfCloudSearchEventArgs, WpfCloudUpdateEventArgs>,
        IWpfCloudPreNavigateEvent, IWpfCloudNavigateEvent, IWpfCloudSearchEvent, IWpfCloudUpdateEvent
    {
        public WpfCloudNavigator(FilePaneViewModel rootViewModel, Picker picker, Func<Func<System.Threading.Tasks.Task>, RetryStrategy, System.Threading.Tasks.Task> executor)
            : base(picker, executor)
        {
            RootViewModel = rootViewModel;
        }

        public FilePaneViewModel RootViewModel { get; private set; }

        public void NavigateToFolder(WpfCloudFolder folder, List<WpfCloudFolder> parentsList, string[] selectItems, FolderListActionEnum action)
        {
            NavigateToFolder(folder, parentsList, selectItems, CoreAction(action));
        }

        public void FolderListAndFocus(WpfCloudFolder folder, string[] selectItems, bool isNewNavigateFolder, bool isAddToHistory, bool? isScrollToSelectedEntry, FolderListActionEnum action)
        {
            FolderListAndFocus(folder, selectItems, isNewNavigateFolder, isAddToHistory, isScrollToSelectedEntry, CoreAction(action));
        }

        private static V250.WPFUI.ViewModel.FilePane.FolderListActionEnum CoreAction(FolderListActionEnum action)
        {
            return action == FolderListActionEnum.ExplicitRefresh ? V250.WPFUI.ViewModel.FilePane.FolderListActionEnum.Refresh : (V250.WPFUI.ViewModel.FilePane.FolderListActionEnum)action;
        }

        protected override System.Threading.Tasks.Task ListAsync(WpfCloudFolder folder, System.Threading.CancellationToken cancellationToken, bool refresh)
        {
            return folder.ListAsync(RootViewModel.RootContext.Owner, cancellationToken, true, refresh);
        }

        protected override WpfCloudFolder CreateSearchFolder(WpfCloudFolder folder, string searchName, SearchOptions searchOptions)
        {
            return new WpfCloudFolder(folder.PickerFolder) { IsSearchFolder = true, SearchName = searchName, SearchOptions = searchOptions };
        }
    }
}
