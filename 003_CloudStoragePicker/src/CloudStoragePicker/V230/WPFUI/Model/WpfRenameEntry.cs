/*
 * Holds the state of renaming one cloud entry: the name captured from the entry at construction
 * and the text being typed, with IsRenamed telling whether the two differ.
 */
using System.Reflection;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRenameEntry : ModelBase
    {
        private readonly WpfCloudEntry _cloudEntry;
        private readonly string _name;
        private string _inputName;
        private bool _isEditingNameMode;

        public WpfRenameEntry(WpfCloudEntry cloudEntry)
        {
            _cloudEntry = cloudEntry;
            // Captured once as a string, so later changes to the entry's name are not reflected in
            // Name.
            _name = cloudEntry.Entry.Name;

            // Input starts equal to the current name, so IsRenamed is false until the user edits
            // it.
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

        public bool IsRenamed
        {
            get
            {
                // An ordinal, case-sensitive comparison, so changing only the letter case counts
                // as a rename; a null InputName also counts as renamed.
                return !(Name.Equals(InputName));
            }
        }
    }
}
