/*
 * Holds the state behind renaming one cloud entry: the name captured from the entry at
 * construction, the text the user is editing, and an editing-mode flag. Each setter raises a
 * change notification only when its value actually changes.
 */
#pragma warning disable 1591
namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRenameEntry : ObservableObject
    {
        private readonly WpfCloudEntry _cloudEntry = null;
        private readonly string _name = string.Empty;

        private string _inputName = null;
        private bool _isEditingNameMode = false;

        public WpfRenameEntry(WpfCloudEntry cloudEntry)
        {
            _cloudEntry = cloudEntry;
            // The name is read once here, so later changes to the underlying entry's name are not
            // reflected in Name.
            _name = cloudEntry.Entry.Name;

            InputName = _name;
            IsEditingNameMode = false;
        }

        public WpfCloudEntry CloudEntry
        {
            get { return _cloudEntry; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string InputName
        {
            get { return _inputName; }
            set
            {
                if (_inputName != value)
                {
                    _inputName = value;
                    Notify("InputName");
                }
            }
        }

        public bool IsEditingNameMode
        {
            get { return _isEditingNameMode; }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }

        public bool IsRenamed
        {
            // The comparison is ordinal and case-sensitive, so changing only letter case (e.g.
            // "Docs" to "docs") counts as a rename.
            get { return !Name.Equals(InputName); }
        }
    }
}
