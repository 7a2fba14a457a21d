#region

using System.Reflection;
using System.Windows.Media;
using CloudStoragePicker;

#endregion


namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    ///     An item representing a Cloud Storage Service option.
    /// </summary>

    [Obfuscation(
        ApplyToMembers = true,
        Exclude = true)]
    public class Shared2MeCloudServiceItem
    {
        /// <summary>
        ///     Create item (id and label only and UsingShortDesc)
        /// </summary>
        public Shared2MeCloudServiceItem(string id, string name, ImageSource icon)
        {
            // This overload never sets CloudNickName, so it stays null and CloudServiceName
            // becomes null if UsingShortDesc is cleared.
            Id = id;
            CloudShortDesc = name;
            CloudServiceIcon = icon;
            UsingShortDesc = true;
        }

        /// <summary>
        ///     Create item (with properties and UsingShortDesc)
        /// </summary>
        public Shared2MeCloudServiceItem(Picker picker, ImageSource icon)
        {
            Id = picker.PickerAuthId;
            CloudShortDesc = picker.ShortDesc;
            CloudNickName = picker.AuthNickName;
            CloudServiceIcon = icon;
            UsingShortDesc = true;
        }

        /// <summary>
        /// Display name follows UsingShortDesc; both constructors set it true, so the nickname
        /// shows only after a caller clears the flag. This getter raises no change notification, so
        /// a view bound to it will not update when the flag changes later.
        /// </summary>
        public string CloudServiceName => UsingShortDesc ? CloudShortDesc : CloudNickName;
        public bool UsingShortDesc { get; set; }
        public string CloudShortDesc { get; private set; }
        public string CloudNickName { get; private set; }
        public string Id { get; private set; }
        public ImageSource CloudServiceIcon { get; private set; }
    }
}
