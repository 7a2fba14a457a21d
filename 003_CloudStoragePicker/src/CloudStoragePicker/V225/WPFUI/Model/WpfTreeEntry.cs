#pragma warning disable 0067, 0108
using System.Reflection;

using CloudStoragePicker.V225.WPFUI;
using System.Windows;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    // WpfTreeEntry, for use on the File Pane's tree entries, stand for a meaty node in a tree
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ModelBase
    {
        UIObject _uiObject;

        WpfTreeEntries _entries;

        bool _isEditingNameMode;

        /// <summary>
        /// Placeholder child that stands for the loading node. It has no entries of its own.
        /// </summary>
        internal WpfTreeEntry()
        {
            _uiObject = WpfLoadingFolder.Instance;
        }

        public WpfTreeEntry(UIObject uiObject)
        {
            Entries = new WpfTreeEntries();
            // A placeholder child keeps the node expandable until its real children are listed.
            Entries.Add(new WpfTreeEntry());
            // Initialization needs the value in Entries, so not chain Init() and the ctor Entries.

            Init(uiObject);
        }

        public void Init(UIObject uiObject)
        {
            this.InnerUIObject = uiObject;

            // A cloud folder that is not yet listed keeps the loading placeholder as its only
            // child.
            if (uiObject is WpfCloudFolder && false == (uiObject as WpfCloudFolder).IsListed)
            {
                return;
            }

            Entries.ReplaceWith(uiObject.Entries);
        }
 
        /// <summary>
        /// What the tree shows for this row: the entry itself (the tree's items are the entries).
        /// </summary>
        public object DataContext
        {
            get { return this; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public UIObject InnerUIObject
        {
            get
            {
                return _uiObject;
            }
            set
            {
                if (_uiObject != (UIObject)value)
                {
                    _uiObject = value;
                    Notify("InnerUIObject");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfTreeEntries Entries
        {
            get
            {
                return _entries;
            }
            protected set
            {
                if ((WpfTreeEntries)value != _entries)
                {
                    _entries = value;
                    Notify("Entries");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsEditingNameMode
        {
            get
            {
                return _isEditingNameMode;
            }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }
    }
}
