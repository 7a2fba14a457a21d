/*
 * A contract for managing sharing providers. Providers are loaded, enumerated or picked by name,
 * and then the parameterless getters and share calls work on whichever provider the implementation
 * currently holds. The IM members, by contrast, name their provider by ID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace CloudStoragePicker.V215.WPFUI
{
    public interface IWpfNotificationManager
    {
        bool IsEnable();
        /// <summary>
        /// Takes an unmanaged pointer and an element count rather than a managed array.
        /// </summary>
        void SetProviders(IntPtr providerArray,int num);
        bool CatchSocialMediaProviders();
        bool CatchIMProviders();
        bool EnumProvidersReset();
        bool EnumProvider();
        bool SelectProviderByName(string name);

        string GetName();
        string GetShortDescriptoin();
        string GetLongDescription();
        ImageSource GetIcon();
        int GetID();
        int GetMaximummessageLength();
        bool IsAuthorized();
        bool Authorize();
        bool HasGroup();
        List<string> GetGroupList();
        List<string> GetContactList();
        bool IsSupportSmartShare();
        /// <summary>
        /// Leaving out shareFilePath passes null, and that default is fixed at each call site.
        /// </summary>
        bool PrepareShareFile(string shareFilePath = null);
        bool PrepareShareInfo(string message, string shareFilePath = null);
        bool SelectGroupAndShare(string groupID);       
        bool Share();
        bool SelectContactListAndShare(List<string> contactList);
        void SetupShareErrorInfo();
        void ShareSucess();
        string GetTempFolderPath();
        bool SupportShare();

        void SetWzAddrBook(IntPtr wzAddrBook);
        void SetWzAddrBookHinst(IntPtr wzAddrBookHinst);
        bool IMIsAuthorized(int providerId);
        bool IMIsAccountValid(int providerId);
        bool IMLogin(int providerId);
        /// <summary>
        /// Fills a list that the caller supplies, unlike GetContactList, which returns a list.
        /// </summary>
        bool GetIMContactsList(int providerId, List<string> contactList);
        bool IMShare(int providerId, string profile, List<string> contactIds);
    }
}
