/*
 * Binds the shared navigator core to this version's folders. Its overrides are
 * CloudNavigatorCore's hooks: listing and searching go through the folder itself, and each outcome
 * is re-raised as a plain event for the cloud page. Listing reads the owner handle from the root
 * view model's context, and the constructor sets that model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The cloud page's navigator (see CloudNavigatorCore) over this version's folders: the page
    /// follows it through Navigated (history: the trail back, when it came from there), Searched
    /// and Updated (the folder listed; the ids to select; whether completely).
    /// </summary>
    public class WpfCloudNavigator : CloudNavigatorCore<WpfCloudFolder>
    {
        /// <summary>
        /// The picker and the executor, a runner that takes an async operation and a RetryStrategy,
        /// go straight to the core.
        /// </summary>
        public WpfCloudNavigator(FilePaneViewModel rootViewModel, Picker picker, Func<Func<Task>, RetryStrategy, Task> executor)
            : base(picker, executor)
        {
            RootViewModel = rootViewModel;
        }

        public event Action<WpfCloudFolder, WpfCloudFolder[]> Navigated;
        public event Action<WpfCloudFolder> Searched;
        public event Action<WpfCloudFolder, string[], bool> Updated;

        public FilePaneViewModel RootViewModel { get; private set; }

        protected override Task ListAsync(WpfCloudFolder folder, CancellationToken cancellationToken, bool refresh)
        {
            // The third argument is always true here, while refresh is passed through from the
            // core.
            return folder.ListAsync(RootViewModel.RootContext.Owner, cancellationToken, true, refresh);
        }

        protected override Task SearchAsync(WpfCloudFolder results, string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            return results.SearchAsync(searchName, searchOptions, cancellationToken);
        }

        protected override WpfCloudFolder CreateSearchFolder(WpfCloudFolder folder, string searchName, SearchOptions searchOptions)
        {
            // A search folder is a new folder over the same picker folder as the one searched
            // from, flagged as a search and holding the query and its options.
            return new WpfCloudFolder(folder.PickerFolder) { IsSearchFolder = true, SearchName = searchName, SearchOptions = searchOptions };
        }

        protected override void OnNavigated(WpfCloudFolder folder, WpfCloudFolder[] history)
        {
            // Each event is null-checked, so raising it with no subscriber does nothing.
            Navigated?.Invoke(folder, history);
        }

        protected override void OnSearched(WpfCloudFolder results, bool isSearchAgainAction)
        {
            // isSearchAgainAction is dropped here, so Searched listeners get only the results
            // folder.
            Searched?.Invoke(results);
        }

        protected override void OnUpdated(WpfCloudFolder folder, string[] selectedItemIds, bool isCompleted)
        {
            Updated?.Invoke(folder, selectedItemIds, isCompleted);
        }
    }
}
