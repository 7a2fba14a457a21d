using System.Collections.ObjectModel;
using CloudStoragePicker.Properties;

namespace CloudStoragePicker
{
    /// <summary>
    /// One crumb of a file pane's breadcrumb bar, or one step of its back history: the folder it
    /// goes to (a folder of the pane's version) and the id of the entry the trail came from there,
    /// so going back selects that entry. FilePaneRootEntry is the pane's root page (no folder);
    /// CollapsedEntry is the "..." crumb standing for the hidden middle of a long trail.
    /// </summary>
    public class WpfNavigateEntry<TFolder> where TFolder : class
    {
        public static readonly WpfNavigateEntry<TFolder> FilePaneRootEntry = new WpfNavigateEntry<TFolder>(null, null, Resources.ROOT_NODE_FILES);
        public static readonly WpfNavigateEntry<TFolder> CollapsedEntry = new WpfNavigateEntry<TFolder>(null, null, "...");

        private readonly string _name;

        public WpfNavigateEntry(TFolder navigateTargetFolder, string navigateSrcEntryId)
            : this(navigateTargetFolder, navigateSrcEntryId, null)
        {
        }

        private WpfNavigateEntry(TFolder navigateTargetFolder, string navigateSrcEntryId, string name)
        {
            NavigateTargetFolder = navigateTargetFolder;
            NavigateSrcEntryId = navigateSrcEntryId;
            _name = name;
        }

        public TFolder NavigateTargetFolder { get; private set; }

        public string NavigateSrcEntryId { get; private set; }

        /// <summary>
        /// The crumb's text: the folder's name (its ToString) or the fixed text of the root and
        /// "..." crumbs.
        /// </summary>
        public string Name
        {
            get { return _name ?? NavigateTargetFolder.ToString(); }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class WpfNavigateEntries<TFolder> : ObservableCollection<WpfNavigateEntry<TFolder>> where TFolder : class
    {
        /// <summary>
        /// The index of the crumb that goes to the folder (compared by reference), -1 if none.
        /// </summary>
        public int GetNavigateFolderIndex(TFolder folder)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].NavigateTargetFolder == folder)
                    return i;
            }
            return -1;
        }
    }
}
