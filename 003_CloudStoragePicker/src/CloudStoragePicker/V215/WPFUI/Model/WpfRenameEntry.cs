/*
 * Holds the state of one in-place rename: the cloud entry, its name when wrapped, the text being
 * typed and whether editing is on. The original name is fixed at construction and InputName starts
 * equal to it, so IsRenamed stays false until the typed text differs.
 */
using System;
using System.Reflection;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfRenameEntry : ModelBase
    {

        #region Properties

        private readonly WpfCloudEntry _cloudEntry;
        public WpfCloudEntry CloudEntry
        {
            get { return _cloudEntry; }
        }

        private readonly string _name;
        public string Name
        {
            get { return _name; }
        }
        private string _inputName;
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

        private bool _isEditingNameMode;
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

        /// <summary>
        /// Ordinal, case-sensitive comparison: "a.txt" against "A.txt" counts as renamed, and a
        /// null InputName also counts as renamed.
        /// </summary>
        public bool IsRenamed
        {
            get
            {
                return !Name.Equals(InputName);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Reads the name through cloudEntry.Entry, so both must be non-null.
        /// </summary>
        public WpfRenameEntry(WpfCloudEntry cloudEntry)
        {
            _cloudEntry = cloudEntry;
            _name = cloudEntry.Entry.Name;
            InputName = _name;
            IsEditingNameMode = false;
        }
        #endregion

    }
}
