namespace CloudStoragePicker.V240.WPFUI.Model
{
    /// <summary>
    /// Model class to support rename operation on cloudentry. 
    /// It is binded to UI.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)]
   public class WpfRenameEntry : ObservableObject
    {
        private readonly WpfCloudEntry _cloudEntry;
        private readonly string _name;
        private string _inputName;
        private bool _isEditingNameMode;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cloudEntry"></param>
        public WpfRenameEntry( WpfCloudEntry cloudEntry)
        {
            _cloudEntry = cloudEntry;
            // Needs a loaded cloud entry; a null Entry throws here.
            _name = cloudEntry.Entry.Name;
            InputName = _name;
            // Starts with the input equal to the current name and not in edit mode.
            IsEditingNameMode = false;
        }

        /// <summary>
        /// Cloud entry being renamed
        /// </summary>
        public WpfCloudEntry CloudEntry
        {
            get
            {
                return _cloudEntry;
            }
        }

        /// <summary>
        /// Name of the cloud entry being renamed
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// New name entered in the change name box
        /// </summary>
        public string InputName
        {
            get
            {
                return _inputName;
            }
            set
            {
                if (_inputName != value)
                {
                    _inputName = value;
                    Notify("InputName");
                }
            }
        }

        /// <summary>
        /// To check whether the item is in rename operation or not
        /// </summary>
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

        /// <summary>
        /// Compares with ordinal, case-sensitive equality, so a change only in case counts as a
        /// rename; a null InputName counts as renamed.
        /// </summary>
        public bool IsRenamed
        {
            get
            {
                return !Name.Equals( InputName);
            }
        }

    }
}
