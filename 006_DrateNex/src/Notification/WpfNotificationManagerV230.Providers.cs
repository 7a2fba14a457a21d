using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;

// The members of the notification manager that forward to the host's providers (SetProviders, the
// selected provider's name, icon, sign-in, groups, contacts and share) and to the address book's IM
// functions, which this copy of the glue lacks. The providers are the host's native objects
// (EldaRex.IWzNotificationSvcProvider: a GCHandle of an INotificationSvcProvider); the address book's
// IM functions are looked up by export names no copy of the module gives, so they stay unset and
// the IM calls decline.
namespace EldaRex
{
    unsafe partial class WpfNotificationManagerV230
    {
        delegate bool IMProviderApi(int providerId);
        delegate bool IMContactsListApi(int providerId, List<string> contactList);

        IMContactsListApi _getIMContactsList;
        IMProviderApi _iMIsAuthorizedApi;
        IMProviderApi _iMIsAccountValidApi;
        IMProviderApi _iMLoginApi;

        EldaRex.INotificationSvcProvider Selected
        {
            get { return EldaRex.IWzNotificationSvcProvider.Of(GetSelectedproviderFromList(_selectedIndex)); }
        }

        /// <summary>
        /// Splits the host's providers into the social media set and the IM set, by provider type.
        /// </summary>
        public virtual void SetProviders(IntPtr providerArray, int num)
        {
            for (int i = 0; i < num; i++)
            {
                IntPtr provider = Marshal.ReadIntPtr(providerArray, i * IntPtr.Size);
                EldaRex.INotificationSvcProvider p = EldaRex.IWzNotificationSvcProvider.Of(provider);
                if (p == null)
                    continue;
                if (p.ProviderType == (int)EldaRex.NotificationProviderType.SM_PROVIDER)
                {
                    _SMProviders.Add((int)(long)provider);
                    _numberOfSMProvider++;
                }
                else if (p.ProviderType == (int)EldaRex.NotificationProviderType.IM_PROVIDER)
                {
                    _IMProviders.Add((int)(long)provider);
                    _numberOfIMProvider++;
                }
            }
        }

        public virtual bool SelectProviderByName(string name)
        {
            int count = _catchNotificationType == EldaRex.NotificationProviderType.SM_PROVIDER ? _numberOfSMProvider : _numberOfIMProvider;
            for (int i = 0; i < count; i++)
            {
                EldaRex.INotificationSvcProvider p = EldaRex.IWzNotificationSvcProvider.Of(GetSelectedproviderFromList(i));
                if (p != null && p.Name == name)
                {
                    _selectedIndex = i;
                    return true;
                }
            }
            return false;
        }

        public virtual string GetName() { var p = Selected; return p == null ? null : p.Name; }
        public virtual string GetShortDescriptoin() { var p = Selected; return p == null ? null : p.ShortDescription; }
        public virtual string GetLongDescription() { var p = Selected; return p == null ? null : p.LongDescription; }
        public virtual ImageSource GetIcon() { var p = Selected; return p == null ? null : p.Icon as ImageSource; }
        public virtual int GetID() { var p = Selected; return p == null ? 0 : p.ID; }
        public virtual int GetMaximummessageLength() { var p = Selected; return p == null ? 0 : p.MaximumMessageLength; }
        public virtual bool IsAuthorized() { var p = Selected; return p != null && p.IsAuthorized(); }
        public virtual bool Authorize() { var p = Selected; return p != null && p.Authorize(); }
        public virtual bool HasGroup() { var p = Selected; return p != null && p.HasGroup(); }
        public virtual List<string> GetGroupList() { var p = Selected; return p == null ? new List<string>() : p.GetGroupList(); }
        public virtual List<string> GetContactList() { var p = Selected; return p == null ? new List<string>() : p.GetContactList(); }
        public virtual bool IsSupportSmartShare() { var p = Selected; return p != null && p.IsSupportSmartShare(); }
        public virtual bool SupportShare() { var p = Selected; return p != null && p.SupportShare(); }

        public virtual bool PrepareShareFile(string shareFilePath = null)
        {
            _singlefilefullpath = shareFilePath;
            _filename = shareFilePath == null ? null : Path.GetFileName(shareFilePath);
            return shareFilePath == null || File.Exists(shareFilePath);
        }

        public virtual bool PrepareShareInfo(string message, string shareFilePath = null)
        {
            _message = message;
            return PrepareShareFile(shareFilePath);
        }

        public virtual bool Share() { var p = Selected; return p != null && p.Share(_singlefilefullpath, _uri, _message, null, null); }
        public virtual bool SelectGroupAndShare(string groupID) { var p = Selected; return p != null && p.Share(_singlefilefullpath, _uri, _message, groupID, null); }
        public virtual bool SelectContactListAndShare(List<string> contactList) { var p = Selected; return p != null && p.Share(_singlefilefullpath, _uri, _message, null, contactList); }

        public virtual void SetWzAddrBookHinst(IntPtr wzAddrBookHinst)
        {
            _hinstAddrBook = (HINSTANCE__*)wzAddrBookHinst;
        }

        public virtual bool IMIsAuthorized(int providerId) { return _iMIsAuthorizedApi != null && _iMIsAuthorizedApi(providerId); }
        public virtual bool IMIsAccountValid(int providerId) { return _iMIsAccountValidApi != null && _iMIsAccountValidApi(providerId); }
        public virtual bool IMLogin(int providerId) { return _iMLoginApi != null && _iMLoginApi(providerId); }
        public virtual bool GetIMContactsList(int providerId, List<string> contactList) { return _getIMContactsList != null && _getIMContactsList(providerId, contactList); }
        public virtual bool IMShare(int providerId, string profile, List<string> contactIds) { return false; }
    }
}
