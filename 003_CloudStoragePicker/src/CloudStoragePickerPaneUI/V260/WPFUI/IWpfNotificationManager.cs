using System;
using System.Collections.Generic;
using CloudStoragePicker;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// Provides access to social media and instant message providers for sharing.
    /// </summary>
    public interface IWpfNotificationManager
    {
        Boolean IsEnable();
        /// <summary>
        /// providerArray is a native pointer to num provider entries.
        /// </summary>
        void SetProviders(IntPtr providerArray, Int32 num);

        Boolean CatchSocialMediaProviders();
        Boolean CatchIMProviders();

        /// <summary>
        /// Reset before calling EnumProvider; each EnumProvider call moves to the next provider and
        /// returns false at the end.
        /// </summary>
        Boolean EnumProvidersReset();
        Boolean EnumProvider();


        Boolean SelectProviderByName(String name);  
        /// <summary>
        /// The getters read the provider chosen by enumeration or SelectProviderByName.
        /// </summary>
        String GetName();
        String GetShortDescriptoin();
        String GetLongDescription();
        ImageSource GetIcon();
        Int32 GetID();
        Int32 GetMaximummessageLength();
        Boolean IsAuthorized();
        Boolean Authorize();
        Boolean HasGroup();
        List<String> GetGroupList();
        List<String> GetContactList();
        bool IsSupportSmartShare();
        Boolean PrepareShareFile(String shareFilePath = null);
        Boolean PrepareShareInfo(String message, String shareFilePath = null);
        Boolean SelectGroupAndShare(String groupID);
        Boolean Share();        
        Boolean SelectContactListAndShare(List<String> contactList);  
        void SetupShareErrorInfo();
        void ShareSucess();

        String GetTempFolderPath();
        Boolean SupportShare();

        void SetWzAddrBook(IntPtr wzAddrBook);
        void SetWzAddrBookHinst(IntPtr wzAddrBookHinst);
        /// <summary>
        /// The IM calls take a provider id instead of the selected provider.
        /// </summary>
        Boolean IMIsAuthorized(Int32 providerId);
        Boolean IMIsAccountValid(Int32 providerId);
        Boolean IMLogin(Int32 providerId);
        /// <summary>
        /// On failure, errorMessage receives the reason.
        /// </summary>
        Boolean IMLogin(Int32 providerId, ref String errorMessage);
        Boolean GetIMContactsList(Int32 providerId, List<String> contactList);
        Int32 GetIMUserProfiles(Int32 providerId, List<String> profileList);
        bool IMShare(Int32 providerId, String profile, List<String> contactIds);

        void SetOwner(IntPtr owner);
    }
}
