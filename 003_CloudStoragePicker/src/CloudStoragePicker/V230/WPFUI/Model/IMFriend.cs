using System.Windows.Media;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    /// <summary>
    /// Kept out of renaming so binding paths and reflection can still find the members by their
    /// declared names.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SMGroup : ObservableObject
    {
        private string _name;
        private string _id;

        public SMGroup(string name, string id)
        {
            _name = name;
            _id   = id;
        }

        public string Name
        {
            get => _name;
            set
            {
                // Raises no notification when the same name is assigned again, so bindings are not
                // refreshed for no change.
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        public string ID
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    Notify("ID");
                }
            }
        }
    }

    /// <summary>
    /// Inherits Name and ID change notification from SMGroup; the rest adds selection, visibility
    /// and icon state for one contact.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class IMFriend : SMGroup
    {
        private ImageSource _icon;
        private bool _selected;
        private bool _isVisible;

        /// <summary>
        /// A new contact starts unselected and visible.
        /// </summary>
        public IMFriend(string profile, string nickname, string name, string id, string serviceName, ImageSource icon)
            : base(name, id)
        {
            Profile     = profile;
            Nickname    = nickname;
            _icon       = icon;
            _selected   = false;
            ServiceName = serviceName;
            _isVisible  = true;
        }

        public string ServiceName { get; set; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    Notify("IsVisible");
                }
            }
        }

        public ImageSource Icon
        {
            get => _icon;
            set
            {
                // Compares by reference, so a different image object with the same pixels still
                // notifies.
                if (!ReferenceEquals(_icon, value))
                {
                    _icon = value;
                    Notify("Icon");
                }
            }
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    Notify("Selected");
                }
            }
        }

        public string Profile { get; private set; }

        public string Nickname { get; private set; }
    }

    /// <summary>
    /// Collection of contacts; the second constructor copies an existing sequence as the starting
    /// contents.
    /// </summary>
    public class WpfContacts : System.Collections.ObjectModel.ObservableCollection<IMFriend>
    {
        public WpfContacts()
        {
        }

        public WpfContacts(System.Collections.Generic.IEnumerable<IMFriend> collection)
            : base(collection)
        {
        }
    }
}
