using System;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A file pane's changes (deletes, renames, dates taken read) told to every part that shows
    /// the same entries (tree, tabs, lists). Each version names one over its own event arguments
    /// (FilePaneNotifier.Instance). Handlers run on the raiser's thread; one that throws skips the
    /// rest.
    /// </summary>
    public class FilePaneNotifierBase<TDeletedEventArgs, TRenamedEventArgs>
    {
        protected FilePaneNotifierBase()
        {
        }

        public delegate void DeletedEventHandler(TDeletedEventArgs wpfDeletedEventArgs);
        public delegate void RenamedEventHander(TRenamedEventArgs wpfRenamedEventArgs);
        public delegate void LoadDataTakenEventHandler();

        public event DeletedEventHandler OnDeletedHandler;
        public event RenamedEventHander OnRenamedHandler;
        public event LoadDataTakenEventHandler OnLoadDataTakenEventHandler;

        public void Deleted(TDeletedEventArgs wpfDeletedEventArgs) => OnDeletedHandler?.Invoke(wpfDeletedEventArgs);

        public void Renamed(TRenamedEventArgs wpfRenamedEventArgs) => OnRenamedHandler?.Invoke(wpfRenamedEventArgs);

        public void LoadDataTakenComplete() => OnLoadDataTakenEventHandler?.Invoke();
    }

    /// <summary>
    /// A delete in a file pane: the folder and the entries taken out of it.
    /// </summary>
    public class WpfDeletedEventArgsBase<TEntry>
    {
        public WpfDeletedEventArgsBase(TEntry parentEntry, TEntry[] deletedEntries)
        {
            ParentEntry = parentEntry;
            DeletedEntries = deletedEntries;
        }

        public TEntry ParentEntry { get; private set; }

        public TEntry[] DeletedEntries { get; private set; }
    }

    /// <summary>
    /// A rename in a file pane: the folder, the entry's id before the rename and the renamed entry.
    /// </summary>
    public class WpfRenamedEventArgsBase<TEntry> : EventArgs
    {
        public WpfRenamedEventArgsBase(TEntry parentEntry, string oldEntryId, TEntry newEntry)
        {
            ParentEntry = parentEntry;
            OldEntryId = oldEntryId;
            NewEntry = newEntry;
        }

        public TEntry ParentEntry { get; private set; }

        public string OldEntryId { get; private set; }

        public TEntry NewEntry { get; private set; }
    }
}
