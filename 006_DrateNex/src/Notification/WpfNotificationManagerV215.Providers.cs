using System;

// The provider members of this manager are EldaRex.NotificationManagerProviders' (one copy for every
// version); this part hands it the manager's own fields and provider lists.
namespace MiveRa
{
    unsafe partial class WpfNotificationManagerV215 : EldaRex.NotificationManagerProviders
    {
        protected override ref int SelectedIndex { get { return ref _selectedIndex; } }
        protected override ref string SingleFileFullPath { get { return ref _singlefilefullpath; } }
        protected override ref string FileName { get { return ref _filename; } }
        protected override ref string Message { get { return ref _message; } }
        protected override string Uri { get { return _uri; } }
        protected override EldaRex.INotificationSvcProvider ProviderAt(int index) { return EldaRex.IWzNotificationSvcProvider.Of(GetSelectedproviderFromList(index)); }

        protected override void AddProvider(IntPtr provider, bool socialMedia)
        {
            if (socialMedia) { _SMProviders.Add(provider); _numberOfSMProvider++; }
            else { _IMProviders.Add(provider); _numberOfIMProvider++; }
        }

        public virtual void SetWzAddrBookHinst(IntPtr wzAddrBookHinst) { _hinstAddrBook = (HINSTANCE__*)wzAddrBookHinst; }
    }
}
