/*
 * Fills in CloudPageNavigator's two folder hooks for V250. Listing is done by the folder itself,
 * with the root context's owner window. A search builds a new folder over the same picker folder,
 * marked as a search. The executor is handed to the base unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The cloud page's navigator (see CloudPageNavigator) over this version's folders; the page's
    /// parts follow it through its events.
    /// </summary>
    public class WpfCloudNavigator : CloudPageNavigator<WpfCloudFolder, WpfCloudNavigateEventArgs, WpfCloudSearchEventArgs, WpfCloudUpdateEventArgs>,
        IWpfCloudPreNavigateEvent, IWpfCloudNavigateEvent, IWpfCloudSearchEvent, IWpfCloudUpdateEvent
    {
        /// <summary>
        /// The root view model supplies the owner window handle each listing needs.
        /// </summary>
        public WpfCloudNavigator(FilePaneViewModel rootViewModel, Picker picker, Func<Func<Task>, RetryStrategy, Task> executor)
            : base(picker, executor)
        {
            RootViewModel = rootViewModel;
        }

        public FilePaneViewModel RootViewModel { get; private set; }

        protected override Task ListAsync(WpfCloudFolder folder, CancellationToken cancellationToken, bool refresh)
        {
            // The refresh flag is not passed on, so a refresh lists the folder the same way a
            // first visit does.
            return folder.ListAsync(RootViewModel.RootContext.Owner, cancellationToken);
        }

        protected override WpfCloudFolder CreateSearchFolder(WpfCloudFolder folder, string searchName, SearchOptions searchOptions)
        {
            // The search folder shares the searched folder's PickerFolder; only the flag and the
            // search values set here tell it apart.
            return new WpfCloudFolder(folder.PickerFolder) { IsSearchFolder = true, SearchName = searchName, SearchOptions = searchOptions };
        }
    }
}
