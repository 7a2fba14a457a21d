using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The cloud page's navigator (see CloudNavigatorCore) over this version's folders; the page's
    /// parts follow it through its events.
    /// </summary>
    public class WpfCloudNavigator : CloudNavigatorCore<WpfCloudFolder>, IWpfCloudPreNavigateEvent, IWpfCloudNavigateEvent, IWpfCloudSearchEvent, IWpfCloudUpdateEvent
    {
        public WpfCloudNavigator(FilePaneViewModel rootViewModel, Picker picker, Func<Func<Task>, RetryStrategy, Task> executor)
            : base(picker, executor)
        {
            RootViewModel = rootViewModel;
        }

        public event EventHandler<WpfCloudNavigateEventArgs> WpfCloudPreNavigateEvent;
        public event EventHandler<WpfCloudNavigateEventArgs> WpfCloudNavigateEvent;
        public event EventHandler<WpfCloudSearchEventArgs> WpfCloudSearchEvent;
        public event EventHandler<WpfCloudUpdateEventArgs> WpfCloudUpdateEvent;

        public FilePaneViewModel RootViewModel { get; private set; }

        protected override Task ListAsync(WpfCloudFolder folder, CancellationToken cancellationToken, bool refresh)
        {
            return folder.ListAsync(RootViewModel.RootContext.Owner, cancellationToken);
        }

        protected override Task SearchAsync(WpfCloudFolder results, string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            return results.SearchAsync(searchName, searchOptions, cancellationToken);
        }

        protected override WpfCloudFolder CreateSearchFolder(WpfCloudFolder folder, string searchName, SearchOptions searchOptions)
        {
            return new WpfCloudFolder(folder.PickerFolder) { IsSearchFolder = true, SearchName = searchName, SearchOptions = searchOptions };
        }

        protected override void OnPreNavigate(WpfCloudFolder folder, List<WpfCloudFolder> parentsList)
        {
            WpfCloudPreNavigateEvent?.Invoke(this, new WpfCloudNavigateEventArgs(folder) { ParentsList = parentsList });
        }

        protected override void OnNavigated(WpfCloudFolder folder, WpfCloudFolder[] history)
        {
            WpfCloudNavigateEvent?.Invoke(this, new WpfCloudNavigateEventArgs(folder) { History = history });
        }

        protected override void OnSearched(WpfCloudFolder results, bool isSearchAgainAction)
        {
            WpfCloudSearchEvent?.Invoke(this, new WpfCloudSearchEventArgs(results) { IsSearchAgainAction = isSearchAgainAction });
        }

        protected override void OnUpdated(WpfCloudFolder folder, string[] selectedItemIds, bool isCompleted)
        {
            WpfCloudUpdateEvent?.Invoke(this, new WpfCloudUpdateEventArgs(folder) { SelectedItemIds = selectedItemIds, IsCompleted = isCompleted });
        }
    }
}
