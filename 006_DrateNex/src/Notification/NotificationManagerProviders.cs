using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;

// The members of the notification managers that forward to the host's providers (SetProviders, the
// selected provider's name, icon, sign-in, groups, contacts and share) and to the address book's IM
// functions, which this copy of the glue lacks: one copy for every version (V215-V260); each manager
// derives from it and hands it its own fields. The providers are the host's native objects
// (EldaRex.IWzNotificationSvcProvider: a GCHandle of an INotificationSvcProvider); the address book's
// IM functions are looked up by export names no copy of the module gives, so they stay unset and
// the IM calls decline.
namespace EldaRex
{
    internal abstract class NotificationManagerProviders
    {
        protected delegate bool IMProviderApi(int providerId);
        protected delegate bool IMContactsListApi(int providerId, List<string> contactList);

        protected IMContactsListApi _getIMContactsList;
        protected IMProviderApi _iMIsAuthorizedApi;
        protected IMProviderApi _iMIsAccountValidApi;
        protected IMProviderApi _iMLoginApi;

        // The manager's own fields and lists.
        protected abstract ref int SelectedIndex { get; }
        protected abstract ref string SingleFileFullPath { get; }
        protected abstract ref string FileName { get; }
        protected abstract ref string Message { get; }
        protected abstract string Uri { get; }
        /// <summary>The provider at an index of the caught type's list (null when out of range).</summary>
        protected abstract INotificationSvcProvider ProviderAt(int index);
        /// <summary>Adds a provider to the social media list or to the IM list.</summary>
        protected abstract void AddProvider(IntPtr provider, bool socialMedia);

        INotificationSvcProvider Selected
        {
            get { return ProviderAt(SelectedIndex); }
        }

        /// <summary>
        /// Splits the host's providers into the social media set and the IM set, by provider type.
        /// </summary>
        public virtual void SetProviders(IntPtr providerArray, int num)
        {
            for (int i = 0; i < num; i++)
            {
                IntPtr provider = Marshal.ReadIntPtr(providerArray, i * IntPtr.Size);
                INotificationSvcProvider p = IWzNotificationSvcProvider.Of(provider);
                if (p == null)
                    continue;
                if (p.ProviderType == (int)NotificationProviderType.SM_PROVIDER)
                    AddProvider(provider, true);
                else if (p.ProviderType == (int)NotificationProviderType.IM_PROVIDER)
                    AddProvider(provider, false);
            }
        }

        public virtual bool SelectProviderByName(string name)
        {
            // The lists hold no null provider, so the first null ends the caught type's list.
            INotificationSvcProvider p;
            for (int i = 0; (p = ProviderAt(i)) != null; i++)
            {
                if (p.Name == name)
                {
                    SelectedIndex = i;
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
            SingleFileFullPath = shareFilePath;
            FileName = shareFilePath == null ? null : Path.GetFileName(shareFilePath);
            return shareFilePath == null || File.Exists(shareFilePath);
        }

        public virtual bool PrepareShareInfo(string message, string shareFilePath = null)
        {
            Message = message;
            return PrepareShareFile(shareFilePath);
        }

        public virtual bool Share() { var p = Selected; return p != null && p.Share(SingleFileFullPath, Uri, Message, null, null); }
        public virtual bool SelectGroupAndShare(string groupID) { var p = Selected; return p != null && p.Share(SingleFileFullPath, Uri, Message, groupID, null); }
        public virtual bool SelectContactListAndShare(List<string> contactList) { var p = Selected; return p != null && p.Share(SingleFileFullPath, Uri, Message, null, contactList); }

        public virtual bool IMIsAuthorized(int providerId) { return _iMIsAuthorizedApi != null && _iMIsAuthorizedApi(providerId); }
        public virtual bool IMIsAccountValid(int providerId) { return _iMIsAccountValidApi != null && _iMIsAccountValidApi(providerId); }
        public virtual bool IMLogin(int providerId) { return _iMLoginApi != null && _iMLoginApi(providerId); }
        public virtual bool GetIMContactsList(int providerId, List<string> contactList) { return _getIMContactsList != null && _getIMContactsList(providerId, contactList); }
        public virtual bool IMShare(int providerId, string profile, List<string> contactIds) { return false; }
        // V250, V260 and PaneUI: the user's IM profiles, and a login that tells why it failed.
        public virtual int GetIMUserProfiles(int providerId, List<string> profileList) { return 0; }
        public virtual bool IMLogin(int providerId, ref string errorMessage) { return IMLogin(providerId); }
    }
}
