using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// One of the host's frequent folders as the Frequent Folders root shows it: a folder reached
    /// without walking down to it, with the place it is in (Location) shown beside its name.
    /// </summary>
    public class FrequentPickerFolder : FakePickerFolder
    {
        public FrequentPickerFolder(string serviceName, Picker picker, ICloudFolder entry, IconImages iconImages, string location)
            : base(serviceName, picker, entry, iconImages)
        {
            Location = location;
        }

        public string Location { get; private set; }
    }
}
