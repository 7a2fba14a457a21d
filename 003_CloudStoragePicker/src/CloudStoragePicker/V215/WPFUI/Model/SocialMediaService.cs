/*
 * Defines model objects for sharing and messaging services and for the groups and friends inside
 * them. WpfNotificationService holds what both service kinds show in a list: name, descriptions,
 * icon, check state, whether options exist and a numeric id. SocialMediaService adds a list of
 * groups and the chosen group's id, and InstantMessaginService adds a contacts flag. SMGroup pairs
 * a name with a string id, and IMFriend extends it with profile, nickname, icon, service name,
 * visibility and selection state. Every setter that calls Notify compares old and new values
 * first, so assigning the same value again raises nothing.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    using System.Windows.Media;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfNotificationService : ModelBase
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Strings compare by value here, so setting an equal string from another instance
                // raises no notification.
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
                // ImageSource is compared by reference, so a different object showing the same
                // picture still notifies.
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
        /// Has no change check and no Notify call, so later changes to ID are not announced the way
        /// the other properties are.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }

        }

    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SocialMediaService : WpfNotificationService
    {

        /// <summary>
        /// hasGroup becomes HasOptions, and Groups and SelectedGroupID stay null until assigned.
        /// </summary>
        public SocialMediaService(string name, string shortDescription, ImageSource icon, bool hasGroup, int id)
        {
            Name = name;
            ShortDescription = shortDescription;
            Icon = icon;
            // The field already holds false, so this assignment raises no Notify.
            IsChecked = false;
            HasOptions = hasGroup;
            ID = id;
        }

        private List<SMGroup> _groups;
        public List<SMGroup> Groups
        {
            get { return _groups; }
            set
            {
                // Only replacing the list notifies; adding to or removing from the same List
                // raises nothing, because List<T> reports no changes itself.
                if (_groups != value)
                {
                    _groups = value;
                    Notify("Groups");
                }
            }
        }

        private string _selectedGroupID;
        public string SelectedGroupID
        {
            get { return _selectedGroupID; }
            set
            {
                if (_selectedGroupID != value)
                {
                    _selectedGroupID = value;
                    Notify("SelectedGroupID");
                }
            }
        }
    }


    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class InstantMessaginService : WpfNotificationService
    {

        /// <summary>
        /// HasOptions always starts true and HasGetContacts false here.
        /// </summary>
        public InstantMessaginService(string name, string shortDescription, ImageSource icon, int id)
        {
            Name = name;
            ShortDescription = shortDescription;
            Icon = icon;
            IsChecked = false;
            HasOptions = true;
            HasGetContacts = false;
            ID = id;
        }

        /// <summary>
        /// Plain auto-property, so changing it calls no Notify.
        /// </summary>
        public bool HasGetContacts
        {
            get;
            set;
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SMGroup : ModelBase
    {
        private string _name;
        private string _id;

        /// <summary>
        /// Fields are written directly, so construction raises no Notify.
        /// </summary>
        public SMGroup(string name, string id)
        {
            _name = name;
            _id = id;
        }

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

        public string ID
        {
            get { return _id; }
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

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class IMFriend : SMGroup
    {
        private ImageSource _icon;

        /// <summary>
        /// Starts visible and unselected; Profile and Nickname have private setters, so only
        /// IMFriend itself can change them.
        /// </summary>
        public IMFriend(string profile, string nickname, string name, string id, string serviceName, ImageSource icon)
            : base(name, id)
        {
            Profile = profile;
            Nickname = nickname;
            _icon = icon;
            _selected = false;
            ServiceName = serviceName;
            _isVisible = true;
        }

        /// <summary>
        /// Plain auto-property with no Notify.
        /// </summary>
        public string ServiceName
        {
            get;
            set;
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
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
            get { return _icon; }
            set {
                if (_icon != value)
                {
                    _icon = value;
                    Notify("Icon");
                }
            }
        }


        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    Notify("Selected");
                }
            }
        }

        public String Profile { get; private set; }

        public String Nickname { get; private set; }
    }
}
