/*
 * Tree node that wraps a UI object and its children for binding. A node built from a UI object
 * starts with one placeholder child pointing at the shared loading folder, so the tree can show it
 * as expandable. Init then replaces the children with the object's own entries, except for a cloud
 * folder not yet listed, which keeps its current children.
 */
using UIObject = CloudStoragePickerPaneUI.UIObject;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    using System.Reflection;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ObservableObject
    {
        private UIObject _uiObject;
        private WpfTreeEntries _entries;
        private bool _isEditingNameMode;

        /// <summary>
        /// Placeholder child node; its Entries stays null.
        /// </summary>
        internal WpfTreeEntry()
        {
            _uiObject = WpfLoadingFolder.Instance;
        }

        public WpfTreeEntry(UIObject uiObject)
        {
            Entries = new WpfTreeEntries();
            Entries.Add(new WpfTreeEntry());

            Init(uiObject);
        }

        /// <summary>
        /// Can be called again to rebind a node to another object; for an unlisted cloud folder
        /// only InnerUIObject changes.
        /// </summary>
        public void Init(UIObject uiObject)
        {
            InnerUIObject = uiObject;

            if (uiObject is WpfCloudFolder && !(uiObject as WpfCloudFolder).IsListed)
            {
                return;
            }

            Entries.ReplaceWith(uiObject.Entries, true);
        }

        [Obfuscation(Exclude = true)]
        public UIObject InnerUIObject
        {
            get { return _uiObject; }
            set
            {
                if (_uiObject != value) {
                    _uiObject = value;
                    Notify("InnerUIObject");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfTreeEntries Entries {
            get { return _entries; }
            protected set {
                if (value != _entries) {
                    _entries = value;
                    Notify("Entries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEditingNameMode {
            get {
                return _isEditingNameMode;
            }
            set {
                if (_isEditingNameMode != value) {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }
    }
}
