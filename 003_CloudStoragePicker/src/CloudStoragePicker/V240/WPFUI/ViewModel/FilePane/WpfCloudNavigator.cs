using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Where a folder page of the 2.40 file pane is, and how it moves: it lists the folder it goes
    /// to and tells the page through its events. A page's first listing raises
    /// WpfCloudNavigateEvent (with the folder's parents, for the tree); later ones raise
    /// WpfCloudUpdateEvent, once the list is filled. Going to another folder first raises
    /// WpfCloudPreNavigateEvent (the breadcrumb) and keeps the folder it leaves in the back history
    /// (HistoryEntries; HistoryIndex is the entry Back goes to, the pane's root page at 0). One
    /// listing or search runs at a time: a new one cancels the last (LinkedCts).
    /// </summary>
    public class WpfCloudNavigator : IWpfCloudPreNavigateEvent, IWpfCloudNavigateEvent, IWpfCloudUpdateEvent, IWpfCloudSearchEvent
    {
        private readonly List<WpfNavigateEntry> _historyEntries = new List<WpfNavigateEntry> { WpfNavigateEntry.FilePaneRootEntry };
        private WpfCloudFolder _currentFolder;
        private bool _navigated;

        public WpfCloudNavigator(Picker picker)
        {
            Picker = picker;
            LinkedCts = new CancellationTokenSource();
        }

        public event EventHandler<WpfCloudNavigateEventArgs> WpfCloudPreNavigateEvent;
        public event EventHandler<WpfCloudNavigateEventArgs> WpfCloudNavigateEvent;
        public event EventHandler<WpfCloudUpdateEventArgs> WpfCloudUpdateEvent;
        public event EventHandler<WpfCloudSearchEventArgs> WpfCloudSearchEvent;

        /// <summary>
        /// Asked before a folder is listed again; false stops the listing.
        /// </summary>
        public event Func<WpfCloudFolder, bool> PreUpdateEvent;

        /// <summary>
        /// Raised as the pane leaves the folder pages for its root page.
        /// </summary>
        public event Action NavigateRootPageEvent;

        /// <summary>
        /// The name of a property of the navigator that changed (CurrentFolder, HistoryIndex).
        /// </summary>
        public event Action<string> NotifyPropertyEvent;

        /// <summary>
        /// Leave the search (true when the ribbon asked).
        /// </summary>
        public event Action<bool> ExitSearchEvent;

        /// <summary>
        /// Run the search again with changed settings (the text, or the search box's when empty).
        /// </summary>
        public event Action<string> RefreshSearchEvent;

        /// <summary>
        /// The place of the folder shown.
        /// </summary>
        public Picker Picker { get; private set; }

        public WpfCloudFolder CurrentFolder
        {
            get { return _currentFolder; }
            private set
            {
                if (_currentFolder == value)
                    return;
                _currentFolder = value;
                if (value != null)
                    Picker = value.Picker;
                NotifyPropertyEvent?.Invoke("CurrentFolder");
            }
        }

        public IList<WpfNavigateEntry> HistoryEntries
        {
            get { return _historyEntries; }
        }

        public int HistoryIndex
        {
            get { return _historyEntries.Count - 1; }
        }

        public IntPtr WinOwner { get; set; }

        /// <summary>
        /// Runs the user's jobs (busy cursor, errors shown by the page).
        /// </summary>
        public Func<Func<Task>, RetryStrategy, Task> Executor { get; set; }

        /// <summary>
        /// Runs the jobs the pane starts on its own (searches).
        /// </summary>
        public Func<Func<Task>, RetryStrategy, Task> ExternalExecutor { get; set; }

        public FilePaneViewModel RootViewModel { get; set; }

        public SystemWatcherManager FileSystemWatcher { get; set; }

        /// <summary>
        /// The page's slide out (animated?, what to do once it is out, in?).
        /// </summary>
        public Action<bool, EventHandler, bool> BackRootPageAnimation { get; set; }

        /// <summary>
        /// Cancels the listing or search that runs.
        /// </summary>
        public CancellationTokenSource LinkedCts { get; private set; }

        /// <summary>
        /// Goes to the folder: forward (GotoFolder; the folder left goes to the back history, and
        /// coming back selects srcEntryId, the folder's own id when null), back (BacktoHistory; the
        /// last history entry goes), or lists it again (Refresh). selectItems are selected once
        /// the folder is listed.
        /// </summary>
        public Task NavigateToFolder(WpfCloudFolder folder, string srcEntryId, string[] selectItems, FolderListActionEnum action)
        {
            if (action == FolderListActionEnum.GotoFolder && CurrentFolder != null && !CurrentFolder.IsSameFolder(folder))
                _historyEntries.Add(new WpfNavigateEntry(CurrentFolder, srcEntryId ?? folder.ID));
            else if (action == FolderListActionEnum.BacktoHistory && _historyEntries.Count > 1)
                _historyEntries.RemoveAt(_historyEntries.Count - 1);
            NotifyPropertyEvent?.Invoke("HistoryIndex");
            WpfCloudPreNavigateEvent?.Invoke(this, new WpfCloudNavigateEventArgs(folder));
            return FolderListAndFocus(folder, selectItems, true, true, null, action);
        }

        /// <summary>
        /// Goes back to the folder the last history entry names, selecting the entry it was left
        /// by; from the first folder, back to the pane's root page.
        /// </summary>
        public void GoBack()
        {
            if (HistoryIndex <= 0)
            {
                NavigateToFilePaneRootPage(false, RootViewModel.RootContext.IsAnimation);
                return;
            }
            WpfNavigateEntry entry = _historyEntries[HistoryIndex];
            NavigateToFolder(entry.NavigateTargetFolder, null, new[] { entry.NavigateSrcEntryId }, FolderListActionEnum.BacktoHistory);
        }

        public Task RefreshFolder(WpfCloudFolder folder)
        {
            return FolderListAndFocus(folder, null, false, false, null, FolderListActionEnum.Refresh);
        }

        /// <summary>
        /// Lists the folder and, once it is listed, tells the page (see the class); the page then
        /// selects selectItems, or shows the first entry when none of them is there and
        /// scrollToFirst is set. originalFolder is the folder asked for when another one is shown
        /// in its place (null: the same).
        /// </summary>
        public Task FolderListAndFocus(WpfCloudFolder folder, string[] selectItems, bool isAnimated, bool scrollToFirst,
            WpfCloudFolder originalFolder, FolderListActionEnum action)
        {
            if (PreUpdateEvent != null && CurrentFolder != null && !PreUpdateEvent(folder))
                return Task.Factory.CompletedTask();
            CancellationToken token = Restart();
            CurrentFolder = folder;
            bool firstListing = !_navigated;
            _navigated = true;

            Task listing = Executor(() => folder.ListAsync(WinOwner, token), RetryStrategy.Create(true));
            if (firstListing)
                listing = listing.ContinueWith(listed => folder.GetAllParentAndSelf(), token).Unwrap()
                    .ContinueWith(parents => OnListed(folder, parents, selectItems, isAnimated, scrollToFirst, originalFolder),
                        CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            else
                listing = listing.ContinueWith(listed => OnListed(folder, listed, selectItems, isAnimated, scrollToFirst, originalFolder),
                    CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            return listing;
        }

        private void OnListed(WpfCloudFolder folder, Task listed, string[] selectItems, bool isAnimated, bool scrollToFirst, WpfCloudFolder originalFolder)
        {
            bool completed = listed.Status == TaskStatus.RanToCompletion;
            var parents = listed as Task<List<WpfCloudFolder>>;
            if (parents != null)
            {
                WpfCloudNavigateEvent?.Invoke(this, new WpfCloudNavigateEventArgs(folder) { ParentsList = completed ? parents.Result : new List<WpfCloudFolder> { folder } });
                return;
            }
            WpfCloudUpdateEvent?.Invoke(this, new WpfCloudUpdateEventArgs(folder)
            {
                OriginalFolder = originalFolder ?? folder,
                IsAnimated = isAnimated,
                SelectedItemIds = selectItems,
                ScrollToFirstIfNonSelected = scrollToFirst,
                IsCompleted = completed,
            });
        }

        /// <summary>
        /// Searches the folder (and its subfolders, as the options say); the page hears the result
        /// through WpfCloudSearchEvent. A cancelled search tells nothing.
        /// </summary>
        public Task SearchFolder(WpfCloudFolder folder, string searchText, SearchOptions searchOptions)
        {
            CancellationToken token = Restart();
            return (ExternalExecutor ?? Executor)(() => folder.SearchAsync(searchText, searchOptions, token), RetryStrategy.Create(true))
                .ContinueWith(task =>
                {
                    if (!task.IsCanceled && !token.IsCancellationRequested)
                        WpfCloudSearchEvent?.Invoke(this, new WpfCloudSearchEventArgs(folder) { SearchResult = task.IsFaulted ? SearchResult.Falid : SearchResult.Success });
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Goes to a folder searched before; once it is listed the page runs its search there
        /// (WpfCloudSearchEvent with IsSearchAgainAction). A folder that can't be reached reports a
        /// failed search.
        /// </summary>
        public void SearchAgainInFolder(SearchLocation searchLocation)
        {
            WpfCloudFolder folder = null;
            try
            {
                Picker picker = PickerManager.Instance.GetPicker(searchLocation.PickerAuthId) ?? Picker;
                ICloudFolder cloudFolder = picker.ServiceInternal.GetFolderById(searchLocation.FolderId, searchLocation.DisplayName);
                if (cloudFolder != null)
                    folder = new WpfCloudFolder(picker.CreatePickerFolder(cloudFolder, null, RootViewModel.RootContext.IconImages));
            }
            catch (Exception)
            {
            }
            if (folder == null)
            {
                WpfCloudSearchEvent?.Invoke(this, new WpfCloudSearchEventArgs { SearchResult = SearchResult.Falid, IsSearchAgainAction = true });
                return;
            }
            NavigateToFolder(folder, null, null, FolderListActionEnum.GotoFolder).ContinueWith(
                listed => WpfCloudSearchEvent?.Invoke(this, new WpfCloudSearchEventArgs(folder)
                {
                    SearchResult = listed.IsFaulted ? SearchResult.Falid : SearchResult.Success,
                    IsSearchAgainAction = true,
                }),
                CancellationToken.None, TaskContinuationOptions.NotOnCanceled, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void OnExitSearch(bool isFromRibbon)
        {
            ExitSearchEvent?.Invoke(isFromRibbon);
        }

        public void RefreshSearch(string searchText)
        {
            RefreshSearchEvent?.Invoke(searchText);
        }

        public void CancelListExecuteAction()
        {
            LinkedCts.Cancel();
        }

        /// <summary>
        /// Moves the entries of the folder to the recycle bin (or deletes them at once), tells the
        /// pane's parts they are gone, and lists the folder again.
        /// </summary>
        public Task MoveToRecycleBin(WpfCloudEntry[] entries, WpfCloudFolder folder, bool permanently)
        {
            entries = entries.Where(entry => entry != null).ToArray();
            FileSystemWatcher?.Pause();
            Task removal = permanently ? entries.Delete() : entries.MoveEntriesToRecycleBin(WinOwner);
            return Executor(() => removal, RetryStrategy.Create(true)).ContinueWith(task =>
            {
                FileSystemWatcher?.ContinueWithoutChanged();
                if (!task.IsFaulted)
                    FilePaneNotifier.Instance.Deleted(new WpfDeletedEventArgs(folder, entries));
                return RefreshFolder(folder);
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }

        /// <summary>
        /// Leaves the folder pages for the pane's root page, after the page's slide out when
        /// animated; refreshRoot lists the places again first (an account went away).
        /// </summary>
        public void NavigateToFilePaneRootPage(bool refreshRoot, bool isAnimated)
        {
            LinkedCts.Cancel();
            NavigateRootPageEvent?.Invoke();
            if (refreshRoot)
                WpfDataManager.Instance.GetRootPickerFolders(true);
            string selectedId = Picker == null ? null : Picker.ShortDesc + "|" + Picker.PickerAuthId;
            EventHandler toRoot = (sender, e) => RootViewModel.NavigateToFilePaneRootView(selectedId);
            if (BackRootPageAnimation != null)
                BackRootPageAnimation(isAnimated, toRoot, false);
            else
                toRoot(null, null);
        }

        private CancellationToken Restart()
        {
            LinkedCts.Cancel();
            LinkedCts = new CancellationTokenSource();
            return LinkedCts.Token;
        }
    }
}
