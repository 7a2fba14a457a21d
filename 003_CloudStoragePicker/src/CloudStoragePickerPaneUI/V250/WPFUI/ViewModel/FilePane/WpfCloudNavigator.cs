using System;
using System.Collections.Generic;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.Properties;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System.Linq;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Where the cloud page is and how it got there: the folder it shows, the back and forward
    /// history, the listing in progress (cancelled by the next one) and the folder a search was
    /// started from. The page's parts (list, tree, breadcrumb, search) follow it through its events.
    /// </summary>
    public class WpfCloudNavigator : IWpfCloudPreNavigateEvent, IWpfCloudNavigateEvent, IWpfCloudSearchEvent, IWpfCloudUpdateEvent
    {
        private readonly List<WpfCloudFolder> _history = new List<WpfCloudFolder>();

        public WpfCloudNavigator(FilePaneViewModel rootViewModel, Picker picker, Func<Func<System.Threading.Tasks.Task>, RetryStrategy, System.Threading.Tasks.Task> executor)
        {
            RootViewModel = rootViewModel;
            Picker = picker;
            Executor = executor;
            LinkedCts = new System.Threading.CancellationTokenSource();
            HistoryIndex = -1;
        }

        public event EventHandler<WpfCloudNavigateEventArgs> WpfCloudPreNavigateEvent;
        public event EventHandler<WpfCloudNavigateEventArgs> WpfCloudNavigateEvent;
        public event EventHandler<WpfCloudSearchEventArgs> WpfCloudSearchEvent;
        public event EventHandler<WpfCloudUpdateEventArgs> WpfCloudUpdateEvent;

        public FilePaneViewModel RootViewModel { get; private set; }

        public Picker Picker { get; private set; }

        /// <summary>
        /// Runs the page's jobs (the page's busy cursor, retries, errors shown).
        /// </summary>
        public Func<Func<System.Threading.Tasks.Task>, RetryStrategy, System.Threading.Tasks.Task> Executor { get; private set; }

        /// <summary>
        /// Cancels the listing or search in progress; a new one is made for each.
        /// </summary>
        public System.Threading.CancellationTokenSource LinkedCts { get; private set; }

        public WpfCloudFolder CurrentFolder { get; private set; }

        /// <summary>
        /// The folder the search now shown was run in (null when no search is shown).
        /// </summary>
        public WpfCloudFolder SearchFolder { get; private set; }

        public int HistoryIndex { get; private set; }

        public bool CanGoBack { get { return HistoryIndex > 0; } }

        public bool CanGoForward { get { return HistoryIndex >= 0 && HistoryIndex < _history.Count - 1; } }

        public void NavigateToFolder(WpfCloudFolder folder, List<WpfCloudFolder> parentsList, string[] selectItems, FolderListActionEnum action)
        {
            var args = new WpfCloudNavigateEventArgs(folder) { ParentsList = parentsList };
            WpfCloudPreNavigateEvent?.Invoke(this, args);
            FolderListAndFocus(folder, selectItems, true, action == FolderListActionEnum.GotoFolder, null, action);
        }

        /// <summary>
        /// Shows the folder and lists it (anew for a refresh), selecting the entries of the ids
        /// when listed; a new folder goes into the history unless it comes from it.
        /// </summary>
        public void FolderListAndFocus(WpfCloudFolder folder, string[] selectItems, bool isNewNavigateFolder, bool isAddToHistory, bool? isScrollToSelectedEntry, FolderListActionEnum action)
        {
            if (isAddToHistory)
            {
                _history.RemoveRange(HistoryIndex + 1, _history.Count - HistoryIndex - 1);
                _history.Add(folder);
                HistoryIndex = _history.Count - 1;
            }
            CurrentFolder = folder;
            if (isNewNavigateFolder)
            {
                var args = new WpfCloudNavigateEventArgs(folder);
                if (action == FolderListActionEnum.BacktoHistory)
                    args.History = _history.Take(HistoryIndex + 1).ToArray();
                WpfCloudNavigateEvent?.Invoke(this, args);
            }
            var token = NewListing();
            Executor(() => folder.ListAsync(RootViewModel.RootContext.Owner, token).ContinueWith(task =>
            {
                if (!token.IsCancellationRequested)
                    WpfCloudUpdateEvent?.Invoke(this, new WpfCloudUpdateEventArgs(folder) { SelectedItemIds = selectItems, IsCompleted = task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion });
                task.GetAwaiter().GetResult();
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 1, 0));
        }

        public void GoBack()
        {
            if (!CanGoBack)
                return;
            HistoryIndex--;
            FolderListAndFocus(_history[HistoryIndex], null, true, false, null, FolderListActionEnum.BacktoHistory);
        }

        public void GoForward()
        {
            if (!CanGoForward)
                return;
            HistoryIndex++;
            FolderListAndFocus(_history[HistoryIndex], null, true, false, null, FolderListActionEnum.BacktoHistory);
        }

        /// <summary>
        /// Searches the current folder: the results show in a search folder of it.
        /// </summary>
        public void Search(string searchName, SearchOptions searchOptions, bool isSearchAgainAction)
        {
            SearchFolder = SearchFolder ?? CurrentFolder;
            var results = new WpfCloudFolder(SearchFolder.PickerFolder) { IsSearchFolder = true, SearchName = searchName, SearchOptions = searchOptions };
            CurrentFolder = results;
            WpfCloudSearchEvent?.Invoke(this, new WpfCloudSearchEventArgs(results) { IsSearchAgainAction = isSearchAgainAction });
            var token = NewListing();
            Executor(() => results.SearchAsync(searchName, searchOptions, token).ContinueWith(task =>
            {
                if (!token.IsCancellationRequested)
                    WpfCloudUpdateEvent?.Invoke(this, new WpfCloudUpdateEventArgs(results) { IsCompleted = task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion });
                task.GetAwaiter().GetResult();
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 1, 0));
        }

        /// <summary>
        /// Leaves a search for the folder it was run in (kept as it is when a file of the results
        /// was only deselected).
        /// </summary>
        public void OnExitSearch(bool isFromDisselectFile)
        {
            if (SearchFolder == null)
                return;
            var folder = SearchFolder;
            SearchFolder = null;
            CancelListExecuteAction();
            if (!isFromDisselectFile)
                FolderListAndFocus(folder, null, true, false, null, FolderListActionEnum.GotoFolder);
        }

        public void CancelListExecuteAction()
        {
            LinkedCts.Cancel();
        }

        private System.Threading.CancellationToken NewListing()
        {
            LinkedCts.Cancel();
            LinkedCts = new System.Threading.CancellationTokenSource();
            return LinkedCts.Token;
        }
    }
}
