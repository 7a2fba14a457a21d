using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// Works as a cursor over providers: the Get and Authorize calls act on the current one, set by
    /// EnumProvider or SelectProviderByName.
    /// </summary>
    public interface IWpfNotificationManager
    {
        bool IsEnable();

        /// <summary>
        /// Takes a native pointer and a count, so num must match the number of entries behind
        /// providerArray.
        /// </summary>
        void SetProviders(IntPtr providerArray, int num);

        bool CatchSocialMediaProviders();

        bool CatchIMProviders();

        /// <summary>
        /// Call before looping with EnumProvider, which moves to the next provider and returns
        /// false when none remain.
        /// </summary>
        bool EnumProvidersReset();

        bool EnumProvider();

        bool SelectProviderByName(String name);

        string GetName();

        string GetShortDescriptoin();

        string GetLongDescription();

        ImageSource GetIcon();

        int GetID();

        int GetMaximummessageLength();

        bool IsAuthorized();

        bool Authorize();

        bool HasGroup();

        List<String> GetGroupList();

        List<String> GetContactList();

        bool IsSupportSmartShare();

        /// <summary>
        /// With the default null, no file path is given.
        /// </summary>
        bool PrepareShareFile(string shareFilePath = null);

        bool PrepareShareInfo(string message, string shareFilePath = null);

        bool SelectGroupAndShare(String groupID);

        bool Share();

        bool SelectContactListAndShare(List<String> contactList);

        void SetupShareErrorInfo();

        void ShareSucess();

        string GetTempFolderPath();

        bool SupportShare();

        /// <summary>
        /// Both address-book values are raw native handles passed as IntPtr.
        /// </summary>
        void SetWzAddrBook(IntPtr wzAddrBook);

        void SetWzAddrBookHinst(IntPtr wzAddrBookHinst);

        /// <summary>
        /// The IM calls take a provider id directly instead of using the current provider.
        /// </summary>
        bool IMIsAuthorized(int providerId);

        bool IMIsAccountValid(int providerId);

        bool IMLogin(int providerId);

        bool GetIMContactsList(int providerId, List<string> contactList);

        bool IMShare(int providerId, string profile, List<String> contactIds);
    }
}
