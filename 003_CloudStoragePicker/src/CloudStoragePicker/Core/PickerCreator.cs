using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// Makes the pickers of one provider. Each account of the provider has a numbered subkey of the
    /// provider's key under the host's authorization root (authRootKey\NAME\n); the picker keeps
    /// the account's tokens and nickname there.
    /// </summary>
    public abstract partial class PickerCreator
    {
        protected readonly RegistryKey _authRootKey;
        protected readonly int _id;
        protected readonly string _name;
        protected readonly int _maxIdLength;
        protected readonly ulong _caps;
        protected readonly string _shortDesc;
        protected readonly string _longDesc;
        protected readonly Icon _icon;
        protected readonly bool _highPriority;

        protected PickerCreator(RegistryKey authRootKey, int id, string name, int maxIdLength, ulong caps, string shortDesc, string longDesc, Icon icon, bool highPriority = false)
        {
            _authRootKey = authRootKey;
            _id = id;
            _name = name;
            _maxIdLength = maxIdLength;
            _caps = caps;
            _shortDesc = shortDesc;
            _longDesc = longDesc;
            _icon = icon;
            _highPriority = highPriority;
        }

        public int Id { get { return _id; } }

        public string Name { get { return _name; } }

        public string ShortDesc { get { return _shortDesc; } }

        public string LongDesc { get { return _longDesc; } }

        public Icon Icon { get { return _icon; } }

        public bool HighPriority { get { return _highPriority; } }

        /// <summary>
        /// The kind of the provider's pickers, read from a picker made on the provider's key (a
        /// picker does nothing when made).
        /// </summary>
        public PickerType PickerType
        {
            get
            {
                using (var root = RootKey)
                    return Create(root).Type;
            }
        }

        /// <summary>
        /// Whether the provider keeps more than one account (each in a numbered subkey).
        /// </summary>
        public virtual bool SupportMultiAccount { get { return true; } }

        public ulong Caps { get { return _caps; } }

        /// <summary>
        /// The provider's key, holding one subkey per account.
        /// </summary>
        public RegistryKey RootKey
        {
            get { return _authRootKey.CreateSubKey(_name); }
        }

        protected abstract Picker Create(RegistryKey regKey);

        /// <summary>
        /// Whether the provider's desktop sync client keeps the files on this computer.
        /// </summary>
        public virtual bool DetectLocalCacheEnable()
        {
            return false;
        }

        /// <summary>
        /// The pickers of the accounts kept under RootKey, in account order.
        /// </summary>
        public Picker[] GetPickers()
        {
            var pickers = new List<Picker>();
            using (var root = RootKey)
            {
                var ids = new List<int>();
                foreach (var subKey in root.GetSubKeyNames())
                {
                    int n;
                    if (int.TryParse(subKey, out n))
                        ids.Add(n);
                }
                ids.Sort();
                foreach (var n in ids)
                    pickers.Add(InitPicker(Create(root.CreateSubKey(n.ToString()))));
            }
            return pickers.ToArray();
        }

        /// <summary>
        /// A picker on a new account key; the account is kept once it has signed in.
        /// </summary>
        public Picker CreateNewAccount()
        {
            using (var root = RootKey)
            {
                int n = 1;
                while (Array.IndexOf(root.GetSubKeyNames(), n.ToString()) >= 0)
                    n++;
                return InitPicker(Create(root.CreateSubKey(n.ToString())));
            }
        }

        /// <summary>
        /// Forgets an account: its key and everything kept in it.
        /// </summary>
        public void RemoveAccount(Picker picker)
        {
            using (var root = RootKey)
                root.DeleteSubKeyTree(picker.AccountKeyName, false);
        }

        /// <summary>
        /// The picker of an account; its service is made on first use, so that listing the
        /// accounts reaches no server.
        /// </summary>
        Picker InitPicker(Picker picker)
        {
            picker.PickerCreatorId = _id;
            return picker;
        }
    }
}
