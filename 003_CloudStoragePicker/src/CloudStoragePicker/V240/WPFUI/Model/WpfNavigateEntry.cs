using CloudStoragePicker.Properties;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    /// <summary>
    /// One crumb of the file pane's breadcrumb bar: the folder it goes to and the id of the entry
    /// the trail came from there, so going back selects that entry. FilePaneRootEntry is the pane
    /// root (no folder); CollapsedEntry is the "..." crumb standing for the hidden middle of a long trail.
    /// </summary>
    public class WpfNavigateEntry
    {
        public static readonly WpfNavigateEntry FilePaneRootEntry = new WpfNavigateEntry(null, null, Resources.ROOT_NODE_FILES);
        public static readonly WpfNavigateEntry CollapsedEntry = new WpfNavigateEntry(null, null, "...");

        private readonly string _name;

        public WpfNavigateEntry(WpfCloudFolder navigateTargetFolder, string navigateSrcEntryId)
            : this(navigateTargetFolder, navigateSrcEntryId, null)
        {
        }

        private WpfNavigateEntry(WpfCloudFolder navigateTargetFolder, string navigateSrcEntryId, string name)
        {
            NavigateTargetFolder = navigateTargetFolder;
            NavigateSrcEntryId = navigateSrcEntryId;
            _name = name;
        }

        public WpfCloudFolder NavigateTargetFolder { get; private set; }

        public string NavigateSrcEntryId { get; private set; }

        public string Name
        {
            get { return _name ?? NavigateTargetFolder.Name; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
