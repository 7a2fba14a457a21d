using System.Reflection;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base for sharing-service rows; each setter raises its change notice only when the value
    /// really changes, so rebinding the same value causes no UI refresh.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfNotificationService : ObservableObject
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        private string _shortDescription;
        public string ShortDescription
        {
            get { return _shortDescription; }
            set
            {
                if (_shortDescription != value)
                {
                    _shortDescription = value;
                    Notify("ShortDescription");
                }
            }
        }

        private string _longDescription;
        public string LongDescription
        {
            get { return _longDescription; }
            set
            {
                if (_longDescription != value)
                {
                    _longDescription = value;
                    Notify("LongDescription");
                }
            }
        }

        private ImageSource _icon;
        public ImageSource Icon
        {
            get { return _icon; }
            set {
                if (_icon != value)
                {
                    _icon = value;
                    Notify("Icon");
                }
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    Notify("IsChecked");
                }
            }
        }

        private bool _hasOptions;
        public bool HasOptions
        {
            get { return _hasOptions; }
            set
            {
                if (_hasOptions != value)
                {
                    _hasOptions = value;
                    Notify("HasOptions");
                }
            }
        }

        private int _id;
        /// <summary>
        /// ID raises no change notice, so bindings will not see a later change; it is meant to be
        /// set once at construction.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }

        }

    }
}
