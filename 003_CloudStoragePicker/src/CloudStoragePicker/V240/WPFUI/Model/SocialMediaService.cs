/*
 * A notification service entry that can hold a list of groups and the ID of the chosen group.
 * Whether it reports options comes from the hasGroup argument. Both group properties raise change
 * notifications through the inherited Notify, so bound WPF views refresh only when a value
 * actually changes.
 */
namespace CloudStoragePicker.V240.WPFUI.Model
{
    using CloudStorageService;
    using CloudStoragePicker;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Controls;
    using System.Windows.Media;

    [Obfuscation(Exclude= true, ApplyToMembers= true)]
    public class SocialMediaService : WpfNotificationService
    {
        private List<SMGroup> _groups;
        private string _selectedGroupID;

        public SocialMediaService(string name, string shortDescription,
              ImageSource icon, bool hasGroup, int id)
        {
            Name = name;
            ShortDescription = shortDescription;
            Icon = icon;
            IsChecked = false;

            HasOptions = hasGroup;
            ID = id;
        }

        #region Properties section

        public List<SMGroup> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                // Reference comparison: assigning the same list instance raises nothing, and
                // adding or removing items inside the list is never reported here.
                if (_groups != value)
                {
                    _groups = value;
                    Notify("Groups");
                }
            }
        }

        public string SelectedGroupID
        {
            get
            {
                return _selectedGroupID;
            }
            set
            {
                // String comparison is by value, so setting an equal ID again sends no
                // notification.
                if (_selectedGroupID != value)
                {
                    _selectedGroupID = value;
                    Notify("SelectedGroupID");
                }
            }

        }
        #endregion  // Properties
    }
}
