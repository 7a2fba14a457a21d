using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStorageService;
using FolderListActionEnum = CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FolderListActionEnum;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Where a V250/V260 cloud page is and how it got there: the folder it shows (a folder of the
    /// version's model), the back and forward history, the listing in progress (cancelled by the
    /// next one) and the folder a search was started from. The version's navigator lists and
    /// searches its folders and tells the page's parts (list, tree, breadcrumb, search).
    /// </summary>
    public abstract class CloudNavigatorCore<TFolder> where TFolder : class
    {
        private readonly List<TFolder> _history = new List<TFolder>();

        protected CloudNavigatorCore(Picker picker, Func<Func<Task>, RetryStrategy, Task> executor)
        {
            Picker = picker;
            Executor = executor;
            LinkedCts = new CancellationTokenSource();
            HistoryIndex = -1;
        }

        public Picker Picker { get; private set; }

        /// <summary>
        /// Runs the page's jobs (the page's busy cursor, retries, errors shown).
        /// </summary>
        public Func<Func<Task>, RetryStrategy, Task> Executor { get; private set; }

        /// <summary>
        /// Cancels the listing or search in progress; a new one is made for each.
        /// </summary>
        public CancellationTokenSource LinkedCts { get; private set; }

        public TFolder CurrentFolder { get; private set; }

        /// <summary>
        /// The folder the search now shown was run in (null when no search is shown).
        /// </summary>
        public TFolder SearchFolder { get; private set; }

        public int HistoryIndex { get; private set; }

        public bool CanGoBack { get { return HistoryIndex > 0; } }

        public bool CanGoForward { get { return HistoryIndex >= 0 && HistoryIndex < _history.Count - 1; } }

        public void NavigateToFolder(TFolder folder, List<TFolder> parentsList, string[] selectItems, FolderListActionEnum action)
        {
            OnPreNavigate(folder, parentsList);
            FolderListAndFocus(folder, selectItems, true, action == FolderListActionEnum.GotoFolder, null, action);
        }

        /// <summary>
        /// Shows the folder and lists it (anew for a refresh), selecting the entries of the ids
        /// when listed; a new folder goes into the history unless it comes from it.
        /// </summary>
        public void FolderListAndFocus(TFolder folder, string[] selectItems, bool isNewNavigateFolder, bool isAddToHistory, bool? isScrollToSelectedEntry, FolderListActionEnum action)
        {
            if (isAddToHistory)
            {
                _history.RemoveRange(HistoryIndex + 1, _history.Count - HistoryIndex - 1);
                _history.Add(folder);
                HistoryIndex = _history.Count - 1;
            }
            CurrentFolder = folder;
            if (isNewNavigateFolder)
                OnNavigated(folder, action == FolderListActionEnum.BacktoHistory ? _history.Take(HistoryIndex + 1).ToArray() : null);
            var token = NewListing();
            Run(() => ListAsync(folder, token, action == FolderListActionEnum.Refresh), folder, selectItems, token);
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
            var results = CreateSearchFolder(SearchFolder, searchName, searchOptions);
            CurrentFolder = results;
            OnSearched(results, isSearchAgainAction);
            var token = NewListing();
            Run(() => SearchAsync(results, searchName, searchOptions, token), results, null, token);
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

        protected abstract Task ListAsync(TFolder folder, CancellationToken cancellationToken, bool refresh);

        protected abstract Task SearchAsync(TFolder results, string searchName, SearchOptions searchOptions, CancellationToken cancellationToken);

        /// <summary>
        /// The folder a search of the folder shows its results in.
        /// </summary>
        protected abstract TFolder CreateSearchFolder(TFolder folder, string searchName, SearchOptions searchOptions);

        protected virtual void OnPreNavigate(TFolder folder, List<TFolder> parentsList)
        {
        }

        /// <summary>
        /// The page shows another folder (history: the trail back to it, when it came from there).
        /// </summary>
        protected abstract void OnNavigated(TFolder folder, TFolder[] history);

        protected abstract void OnSearched(TFolder results, bool isSearchAgainAction);

        /// <summary>
        /// The folder has been listed (or searched), completely or not.
        /// </summary>
        protected abstract void OnUpdated(TFolder folder, string[] selectedItemIds, bool isCompleted);

        private void Run(Func<Task> job, TFolder folder, string[] selectItems, CancellationToken token)
        {
            Executor(() => job().ContinueWith(task =>
            {
                if (!token.IsCancellationRequested)
                    OnUpdated(folder, selectItems, task.Status == TaskStatus.RanToCompletion);
                task.GetAwaiter().GetResult();
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(false, 1, 0));
        }

        private CancellationToken NewListing()
        {
            LinkedCts.Cancel();
            LinkedCts = new CancellationTokenSource();
            return LinkedCts.Token;
        }
    }
}
