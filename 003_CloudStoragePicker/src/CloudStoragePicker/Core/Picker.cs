using System;
using System.Drawing;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// One account of one provider, as the host's picker shows it. The picker is its service's
    /// IAuthHandler; the service is made on first use through CreateService.
    /// </summary>
    public abstract class Picker : PickerAuthHandler
    {
        const string NickNameValue = "NickName";

        protected readonly int _id;
        protected readonly string _name;
        protected readonly int _maxIdLength;
        protected readonly ulong _caps;
        protected readonly PickerType _type;
        protected readonly string _shortDesc;
        protected readonly string _longDesc;
        protected readonly Icon _icon;
        protected readonly bool _highPriority;
        ICloudService _service;

        protected Picker(int id, string name, int maxIdLength, ulong caps, PickerType type, string shortDesc, string longDesc, Icon icon, RegistryKey regKey, bool highPriority = false)
            : base(regKey)
        {
            _id = id;
            _name = name;
            _maxIdLength = maxIdLength;
            _caps = caps;
            _type = type;
            _shortDesc = shortDesc;
            _longDesc = longDesc;
            _icon = icon;
            _highPriority = highPriority;
        }

        protected abstract ICloudService CreateService(IAuthHandler handler);

        /// <summary>
        /// Makes the picker's service.
        /// </summary>
        public virtual void Init()
        {
            if (_service == null)
                _service = CreateService(this);
        }

        public int Id { get { return _id; } }

        public string Name { get { return _name; } }

        public PickerType Type { get { return _type; } }

        public string ShortDesc { get { return _shortDesc; } }

        public string LongDesc { get { return _longDesc; } }

        public Icon Icon { get { return _icon; } }

        public bool HighPriority { get { return _highPriority; } }

        public ulong Caps { get { return _caps; } }

        public int PickerCreatorId { get; internal set; }

        public RegistryKey RegKey { get { return _regKey; } }

        /// <summary>
        /// The account's key name, unique among the provider's accounts.
        /// </summary>
        public string PickerAuthId
        {
            get
            {
                var name = _regKey.Name;
                return name.Substring(name.LastIndexOf('\\') + 1);
            }
        }

        public string AuthNickName
        {
            get { return _regKey.GetValue(NickNameValue) as string; }
            set { _regKey.SetValue(NickNameValue, value ?? string.Empty); }
        }

        public ICloudService Service
        {
            get
            {
                Init();
                return _service;
            }
        }

        public ICloudService ServiceInternal { get { return Service; } }

        /// <summary>
        /// Whether the panes fold this picker's root into the combined local root.
        /// </summary>
        public virtual bool NeedCombine { get { return false; } }

        /// <summary>
        /// The account's root for the panes. Without a folder the root asks the service for the
        /// account's top folder on first use.
        /// </summary>
        public virtual BaseRootPickerFolder CreateRootFolder(ICloudFolder cloudFolder, IPickerFolder parent, string sortIndex, IconImages iconImages, bool forcedExpanded = false)
        {
            var imageIndex = iconImages == null || _icon == null ? -1 : iconImages.RegisterCustomIcon(_icon);
            return new CloudRootPickerFolder(Service, this, cloudFolder, _shortDesc, parent, iconImages, imageIndex, _highPriority)
            {
                SortIndex = sortIndex,
                ForcedExpanded = forcedExpanded,
            };
        }

        public virtual BasePickerFolder CreatePickerFolder(ICloudFolder cloudFolder, IPickerFolder parent, IconImages iconImages)
        {
            return new CloudPickerFolder(_shortDesc, this, cloudFolder, parent, iconImages);
        }

        public virtual BasePickerFile CreatePickerFile(ICloudFile cloudFile, IPickerFolder parent = null, IconImages iconImages = null)
        {
            return new CloudPickerFile(_shortDesc, this, cloudFile, parent, iconImages);
        }

        public Task Login()
        {
            return Service.Login();
        }

        public Task Logout()
        {
            return Service.Logout();
        }
    }
}
