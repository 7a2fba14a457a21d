namespace CloudStoragePicker.V225.WPFUI.Model
{
    using CloudStorageService;
    using CloudStoragePicker;
    using System.Reflection;
    using System.Windows.Media;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class InstantMessaginService : WpfNotificationService
    {
        public InstantMessaginService(string name, string shortDescription,
           ImageSource icon, int id)
        {
            Name = name;
            ShortDescription = shortDescription;
            Icon = icon;
            IsChecked = false;

            // Instant messaging services always offer options. Contact fetching starts off and can
            // be turned on later.
            HasOptions = true;
            HasGetContacts = false;

            ID = id;
        }

        #region Properties Section

        public bool HasGetContacts { get; set; }
        #endregion
    }
}
