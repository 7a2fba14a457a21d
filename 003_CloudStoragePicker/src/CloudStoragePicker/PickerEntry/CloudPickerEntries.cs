using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// A folder of a cloud account below its root.
    /// </summary>
    public class CloudPickerFolder : BasePickerFolder
    {
        public CloudPickerFolder(string serviceName, Picker picker, ICloudFolder entry, IPickerFolder parent = null, IconImages iconImages = null)
            : base(serviceName, picker, entry, parent, iconImages)
        {
        }
    }

    /// <summary>
    /// A file of a cloud account.
    /// </summary>
    public class CloudPickerFile : BasePickerFile
    {
        public CloudPickerFile(string serviceName, Picker picker, ICloudFile entry, IPickerFolder parent = null, IconImages iconImages = null)
            : base(serviceName, picker, entry, parent, iconImages)
        {
        }
    }

    /// <summary>
    /// A folder reached without walking down to it (a pin, a recent or found entry, a folder
    /// opened by id): its parents are made from the service entry's own parents when asked for.
    /// </summary>
    public class FakePickerFolder : CloudPickerFolder
    {
        public FakePickerFolder(string serviceName, Picker picker, ICloudFolder entry, IconImages iconImages)
            : base(serviceName, picker, entry, null, iconImages)
        {
        }

        public override IPickerFolder Parent
        {
            get
            {
                if (_parent == null && _entry.Parent != null)
                    _parent = new FakePickerFolder(_serviceName, _picker, _entry.Parent, _iconImages);
                return _parent;
            }
        }
    }

    /// <summary>
    /// A file reached without walking down to it; its parents are made as FakePickerFolder's.
    /// </summary>
    public class FakePickerFile : CloudPickerFile
    {
        public FakePickerFile(string serviceName, Picker picker, ICloudFile entry, IconImages iconImages)
            : base(serviceName, picker, entry, null, iconImages)
        {
        }

        public override IPickerFolder Parent
        {
            get
            {
                if (_parent == null && _entry.Parent != null)
                    _parent = new FakePickerFolder(_serviceName, _picker, _entry.Parent, _iconImages);
                return _parent;
            }
        }
    }
}
