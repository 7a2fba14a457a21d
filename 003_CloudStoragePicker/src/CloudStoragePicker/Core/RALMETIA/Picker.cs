/*
 * Abstract base of the RALMETIA host's pickers: it holds the settings a subclass passes to its
 * constructor and builds the picker's cloud service lazily. The registry key goes to
 * PickerAuthHandler and comes back as RegKey; the global key and the callback are kept for
 * subclasses. Service, ServiceInternal, Login and Logout all go through Init. Init asks the
 * subclass's CreateService for the service, passing the picker itself as its auth handler, and
 * then reuses that instance.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using CloudStorageService;
using Microsoft.Win32;

namespace CloudStoragePicker.RALMETIA
{
    /// <summary>
    /// A picker of the RALMETIA host: like the legacy picker, with the host's callback and the
    /// host's global settings key.
    /// </summary>
    public abstract class Picker : PickerAuthHandler
    {
        protected readonly IPickerCallback _callback;
        protected readonly int _id;
        protected readonly string _name;
        protected readonly int _maxIdLength;
        protected readonly int _maxNameLength;
        protected readonly bool _comboPicker;
        protected readonly ulong _caps;
        protected readonly PickerType _type;
        protected readonly string _shortDesc;
        protected readonly string _longDesc;
        protected readonly Icon _icon;
        protected readonly RegistryKey _globalKey;
        protected readonly bool _highPriority;
        protected readonly bool _needCombine;
        /// <summary>
        /// Null until Init has created the service. It is private, so only Init sets it.
        /// </summary>
        ICloudService _service;

        protected Picker(IPickerCallback callback, int id, string name, int maxIdLength, int maxNameLength, bool comboPicker, ulong caps, PickerType type,
            string shortDesc, string longDesc, Icon icon, RegistryKey regKey, RegistryKey globalKey, bool highPriority, bool needCombine)
            : base(regKey)
        {
            _callback = callback;
            _id = id;
            _name = name;
            _maxIdLength = maxIdLength;
            _maxNameLength = maxNameLength;
            _comboPicker = comboPicker;
            _caps = caps;
            _type = type;
            _shortDesc = shortDesc;
            _longDesc = longDesc;
            _icon = icon;
            _globalKey = globalKey;
            _highPriority = highPriority;
            _needCombine = needCombine;
        }

        /// <summary>
        /// Init calls this whenever the service is still null, so a null result means it is asked
        /// again on the next access. A non-null result is kept for the picker's lifetime.
        /// </summary>
        protected abstract ICloudService CreateService(IAuthHandler handler);

        /// <summary>
        /// An override that does not call this base Init leaves the service null, because the field
        /// is private and is set only here.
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

        public Icon Icon { get { return _icon; } }

        public bool HighPriority { get { return _highPriority; } }

        public bool NeedCombine { get { return _needCombine; } }

        public virtual bool IsForEvalPro { get { return false; } }

        public RegistryKey RegKey { get { return _regKey; } }

        public ICloudService Service
        {
            get
            {
                Init();
                return _service;
            }
        }

        public ICloudService ServiceInternal { get { return Service; } }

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
