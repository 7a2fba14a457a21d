using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Drop Notification
    /// </summary>
    public interface IWpfNotificationManager
    {
        /// <summary>
        /// check notification is enable
        /// </summary>
        /// <returns></returns>
        bool IsEnable();

        /// <summary>
        /// Takes an unmanaged pointer to an array of providers and the number of elements in it;
        /// the count must match the array behind the pointer.
        /// </summary>
        void SetProviders(IntPtr providerArray, int num);

        /// <summary>
        /// check social media notification is enabled
        /// </summary>
        /// <returns></returns>
        bool CatchSocialMediaProviders();

        /// <summary>
        /// check IM notification is enabled
        /// </summary>
        /// <returns></returns>
        bool CatchIMProviders();

        /// <summary>
        /// notification reset
        /// </summary>
        /// <returns></returns>
        bool EnumProvidersReset();

        /// <summary>
        /// notification enumerate
        /// </summary>
        /// <returns></returns>
        bool EnumProvider();

        /// <summary>
        /// identify notification by service name
        /// </summary>
        /// <param name="name"></param>
        bool SelectProviderByName(string name);

        /// <summary>
        /// retrun service name
        /// </summary>
        /// <returns></returns>
        string GetName();

        /// <summary>
        /// return service short description
        /// </summary>
        /// <returns></returns>
        string GetShortDescriptoin();

        /// <summary>
        /// return service long scription
        /// </summary>
        /// <returns></returns>
        string GetLongDescription();

        /// <summary>
        /// retrun service icon
        /// </summary>
        /// <returns></returns>
        ImageSource GetIcon();

        /// <summary>
        /// return service ID
        /// </summary>
        /// <returns></returns>
        int GetID();

        /// <summary>
        /// max message length limit
        /// </summary>
        /// <returns></returns>
        int GetMaximummessageLength();

        /// <summary>
        /// check authorization
        /// </summary>
        /// <returns></returns>
        bool IsAuthorized();

        /// <summary>
        /// authorization
        /// </summary>
        /// <returns></returns>
        bool Authorize();
        /// <summary>
        /// check has group or not
        /// </summary>
        /// <returns></returns>
        bool HasGroup();
        /// <summary>
        /// Get group list
        /// </summary>
        /// <returns></returns>
        List<string> GetGroupList();
        /// <summary>
        /// Get contact list
        /// </summary>
        /// <returns></returns>
        List<string> GetContactList();
        /// <summary>
        /// chck SM
        /// </summary>
        /// <returns></returns>
        bool IsSupportSmartShare();
        /// <summary>
        /// prepare share file
        /// </summary>
        /// <returns></returns>
        bool PrepareShareFile(string shareFilePath = null);

        /// <summary>
        /// prepare share message 
        /// </summary>
        /// <param name="message"></param>
        bool PrepareShareInfo(string message, string shareFilePath = null);
        /// <summary>
        /// share to group
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        bool SelectGroupAndShare(string groupID);
        /// <summary>
        /// share 
        /// </summary>
        /// <returns></returns>
        bool Share();
        /// <summary>
        /// share to contact list
        /// </summary>
        /// <param name="contactList"></param>
        /// <returns></returns>
        bool SelectContactListAndShare(List<string> contactList);
        /// <summary>
        /// setup error info
        /// </summary>
        void SetupShareErrorInfo();
        /// <summary>
        /// success message
        /// </summary>
        void ShareSucess();
        /// <summary>
        /// get temp folder
        /// </summary>
        /// <returns></returns>
        string GetTempFolderPath();
        /// <summary>
        /// check support
        /// </summary>
        /// <returns></returns>
        bool SupportShare();

        /// <summary>
        /// set addr book
        /// </summary>
        /// <param name="wzAddrBook"></param>
        void SetWzAddrBook(IntPtr wzAddrBook);
        /// <summary>
        /// set addr book handle
        /// </summary>
        /// <param name="wzAddrBookHinst"></param>
        void SetWzAddrBookHinst(IntPtr wzAddrBookHinst);

        #region IM
        /// <summary>
        /// check IM authorize or not
        /// </summary>
        /// <param name="providerId"></param>
        /// <returns></returns>
        bool IMIsAuthorized(int providerId);
        /// <summary>
        /// check is acount valid
        /// </summary>
        /// <param name="providerId"></param>
        /// <returns></returns>
        bool IMIsAccountValid(int providerId);
        /// <summary>
        /// login
        /// </summary>
        /// <param name="providerId"></param>
        /// <returns></returns>
        bool IMLogin(int providerId);
        /// <summary>
        /// get contacts list
        /// </summary>
        /// <param name="providerId"></param>
        /// <param name="contactList"></param>
        /// <returns></returns>
        bool GetIMContactsList(int providerId, List<string> contactList);
        /// <summary>
        /// get user profiles
        /// </summary>
        /// <param name="providerId"></param>
        /// <param name="profileList"></param>
        /// <returns></returns>
        int GetIMUserProfiles(int providerId, List<string> profileList);
        /// <summary>
        /// IM share
        /// </summary>
        /// <param name="providerId"></param>
        /// <param name="profile"></param>
        /// <param name="contactIds"></param>
        /// <returns></returns>
        bool IMShare(int providerId, string profile, List<string> contactIds);
        #endregion

        /// <summary>
        /// set owner
        /// </summary>
        /// <param name="owner"></param>
        void SetOwner(IntPtr owner);
    }
}
