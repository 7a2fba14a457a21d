namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    /// <summary>
    /// A node of the file pane's folder tree: the entry it shows and its child nodes. A node
    /// starts with one "loading" child so the tree draws an expander; an unlisted folder keeps it
    /// until the folder has been listed.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ObservableObject
    {
        private UIObject _innerUIObject;

        public WpfTreeEntry(UIObject uiObject)
        {
            Entries = new WpfTreeEntries();
            Entries.Add(new WpfTreeEntry());
            Init(uiObject);
        }

        private WpfTreeEntry()
        {
            _innerUIObject = V250.WPFUI.Model.WpfLoadingFolder.Instance;
        }

        public UIObject InnerUIObject
        {
            get { return _innerUIObject; }
            set
            {
                if (_innerUIObject == value)
                    return;
                _innerUIObject = value;
                Notify("InnerUIObject");
            }
        }

        public WpfTreeEntries Entries { get; private set; }

        public void Init(UIObject uiObject)
        {
            InnerUIObject = uiObject;
            var folder = uiObject as WpfCloudFolder;
            if (folder == null || folder.IsListed)
                Entries.ReplaceWith(uiObject.Entries);
        }
    }
}
