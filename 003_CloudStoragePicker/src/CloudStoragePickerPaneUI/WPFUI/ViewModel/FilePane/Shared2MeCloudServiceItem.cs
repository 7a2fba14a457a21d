/*
 * Describes one cloud service entry with an id, short description, optional nickname and icon,
 * built from plain values or from a Picker's auth id, short description and nickname.
 * CloudServiceName returns the short description while UsingShortDesc is true, as both
 * constructors set it, and returns the nickname otherwise.
 */
using CloudStoragePicker;
using System.Reflection;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Shared2MeCloudServiceItem
    {
        /// <summary>
        /// The nickname stays null here, so clearing UsingShortDesc makes CloudServiceName return
        /// null.
        /// </summary>
        public Shared2MeCloudServiceItem(string id, string name, ImageSource icon)
        {
            Id = id;
            CloudShortDesc = name;
            CloudServiceIcon = icon;
            UsingShortDesc = true;
        }

        public Shared2MeCloudServiceItem(Picker picker, ImageSource icon)
        {
            Id = picker.PickerAuthId;
            CloudShortDesc = picker.ShortDesc;
            CloudNickName = picker.AuthNickName;
            CloudServiceIcon = icon;
            UsingShortDesc = true;
        }

        public string CloudServiceName
        {
            get
            {
                if (UsingShortDesc)
                {
                    return CloudShortDesc;
                }
                else
                {
                    return CloudNickName;
                }
            }
        }

        /// <summary>
        /// CloudServiceName reads this on every get, and changing it raises no change notification.
        /// </summary>
        public bool UsingShortDesc { get; set; }

        public string CloudShortDesc { get; private set; }

        public string CloudNickName { get; private set; }

        public string Id { get; private set; }

        public ImageSource CloudServiceIcon { get; private set; }
    }
}
