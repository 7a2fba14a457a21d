/*
 * Re-declares, member for member, the V215 notification manager contract that it inherits. Code
 * typed against this namespace binds to these declarations.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// Each member hides the inherited one with the same signature. All parameter types are
    /// framework types, so a single public method per member implicitly implements both interfaces,
    /// while explicit implementations have to be written once for each interface.
    /// </summary>
    public interface IWpfNotificationManager : V215.WPFUI.IWpfNotificationManager
    {
        bool IsEnable();
        void SetProviders(IntPtr providerArray, int num);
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
        bool GetIMContactsList(int providerId, List<string> contactList);
        bool IMShare(int providerId, string profile, List<string> contactIds);
    }
}
