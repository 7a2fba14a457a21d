using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The V250 and WPFUI cloud pages' navigator (CloudNavigatorCore over the version's folders):
    /// it tells the page through the events its version's first-commit interfaces name
    /// (IWpfCloudPreNavigateEvent...), with the version's event arguments (empty subclasses of
    /// the ones below).
    /// </summary>
    public abstract class CloudPageNavigator<TFolder, TNavigateEventArgs, TSearchEventArgs, TUpdateEventArgs> : CloudNavigatorCore<TFolder>, ICloudPageNavigator<TFolder>
        where TFolder : class, ICloudPageFolder<TFolder>
        where TNavigateEventArgs : WpfCloudNavigateEventArgs<TFolder>, new()
        where TSearchEventArgs : WpfCloudSearchEventArgs<TFolder>, new()
        where TUpdateEventArgs : WpfCloudUpdateEventArgs<TFolder>, new()
    {
        protected CloudPageNavigator(Picker picker, Func<Func<Task>, RetryStrategy, Task> executor)
            : base(picker, executor)
        {
        }

        public event EventHandler<TNavigateEventArgs> WpfCloudPreNavigateEvent;
        public event EventHandler<TNavigateEventArgs> WpfCloudNavigateEvent;
        public event EventHandler<TSearchEventArgs> WpfCloudSearchEvent;
        public event EventHandler<TUpdateEventArgs> WpfCloudUpdateEvent;

        public void Follow(Action<TFolder, TFolder[]> navigated, Action<TFolder> searched, Action<TFolder, string[]> updated)
        {
            WpfCloudNavigateEvent += (sender, e) => navigated(e.Folder, e.History);
            WpfCloudSearchEvent += (sender, e) => searched(e.Folder);
            WpfCloudUpdateEvent += (sender, e) => updated(e.Folder, e.SelectedItemIds);
        }

        protected override Task SearchAsync(TFolder results, string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            return results.SearchAsync(searchName, searchOptions, cancellationToken);
        }

        protected override void OnPreNavigate(TFolder folder, List<TFolder> parentsList)
        {
            WpfCloudPreNavigateEvent?.Invoke(this, new TNavigateEventArgs { Folder = folder, ParentsList = parentsList });
        }

        protected override void OnNavigated(TFolder folder, TFolder[] history)
        {
            WpfCloudNavigateEvent?.Invoke(this, new TNavigateEventArgs { Folder = folder, History = history });
        }

        protected override void OnSearched(TFolder results, bool isSearchAgainAction)
        {
            WpfCloudSearchEvent?.Invoke(this, new TSearchEventArgs { Folder = results, IsSearchAgainAction = isSearchAgainAction });
        }

        protected override void OnUpdated(TFolder folder, string[] selectedItemIds, bool isCompleted)
        {
            WpfCloudUpdateEvent?.Invoke(this, new TUpdateEventArgs { Folder = folder, SelectedItemIds = selectedItemIds, IsCompleted = isCompleted });
        }
    }

    /// <summary>
    /// How a cloud page follows its navigator: the folder shown (with the trail back when it came
    /// from the history), a search's results shown, a folder listed (the entries to select).
    /// </summary>
    public interface ICloudPageNavigator<TFolder>
    {
        void Follow(Action<TFolder, TFolder[]> navigated, Action<TFolder> searched, Action<TFolder, string[]> updated);
    }

    /// <summary>
    /// The cloud page's navigator going to a folder: the folder, the folders above it (for the
    /// tree) and the back history to show in the breadcrumb (null: built from the folder).
    /// </summary>
    public class WpfCloudNavigateEventArgs<TFolder> : EventArgs
    {
        public TFolder Folder { get; internal set; }
        public List<TFolder> ParentsList { get; set; }
        public TFolder[] History { get; set; }
    }

    /// <summary>
    /// A folder listed anew: the entries to select when shown (null: none) and whether the
    /// listing has ended.
    /// </summary>
    public class WpfCloudUpdateEventArgs<TFolder> : EventArgs
    {
        public TFolder Folder { get; internal set; }
        public string[] SelectedItemIds { get; set; }
        public bool IsCompleted { get; set; }
    }

    /// <summary>
    /// A search of a folder, shown as the search results folder.
    /// </summary>
    public class WpfCloudSearchEventArgs<TFolder> : EventArgs
    {
        public TFolder Folder { get; internal set; }
        public bool IsSearchAgainAction { get; set; }
    }
}
