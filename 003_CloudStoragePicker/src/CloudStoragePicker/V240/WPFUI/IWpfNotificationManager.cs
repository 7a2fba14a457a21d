using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Media;

namespace CloudStoragePicker.V240.WPFUI
{
	/// <summary>
	/// Supports an Social Media/Instant Messaging pattern for signing into and interacting
	/// with the service.
	/// Use of this interface requires interacting with the remote service and using its
	/// services. 
	/// </summary>
	public interface IWpfNotificationManager
	{

		/// <summary>
		/// Set the unmanaged pointers for the managed Action Pane
		/// </summary>
		/// <param name="providerArray"></param>
		/// <param name="num"></param>
		void SetProviders(IntPtr providerArray, [MarshalAs(UnmanagedType.I4)] int num);

		/// <summary>
		/// Returns whether the module is enabled or not
		/// </summary>
		/// <returns></returns>
		bool IsEnable();

		#region IM/SM Methods

		/// <summary>
		/// Check Social Media Providers support for the scenario.
		/// </summary>
		/// <returns></returns>
		bool CatchSocialMediaProviders();

		/// <summary>
		/// Check IM Media Providers support for the scenario.
		/// </summary>
		/// <returns></returns>
		bool CatchIMProviders();

		/// <summary>
		/// Resets the provider enumeration
		/// </summary>
		bool EnumProvidersReset();

		/// <summary>
		/// Returns true if the provider information is valid. False otherwise.
		/// </summary>
		bool EnumProvider();

		/// <summary>
		/// Returns true if the provider information is valid. False otherwise.
		/// </summary>
		bool SelectProviderByName(string name);

		/// <summary>
		/// Returns provider's name
		/// </summary>
		/// <returns></returns>
		string GetName();

		/// <summary>
		/// Returns provider's short description
		/// </summary>
		/// <returns></returns>
		string GetShortDescriptoin();

		/// <summary>
		/// Returns provider's long description
		/// </summary>
		/// <returns></returns>
		string GetLongDescription();

		/// <summary>
		/// Returns provider's image as an image source.
		/// </summary>
		/// <returns></returns>
		ImageSource GetIcon();

		/// <summary>
		/// Returns provider's id
		/// </summary>
		/// <returns></returns>
		int GetID();

		/// <summary>
		/// Returns the maximum number of characters supported when formatting a message
		/// </summary>
		/// <returns></returns>
		int GetMaximummessageLength();

		/// <summary>
		/// Returns whether the client has been authorized to use the service
		///
		/// Returns true if the user is authorized to use the service. False otherwise.
		/// </summary>
		/// <returns></returns>
		bool IsAuthorized();

		/// <summary>
		/// Returns whether the client is authorized to use the service after initiating
		/// the authorization process
		/// </summary>
		bool Authorize();

		/// <summary>
		/// Returns whether the provider supports grouping
		/// </summary>
		/// <returns></returns>
		bool HasGroup();

		/// <summary>
		/// Returns the list of groups
		///
		/// If the provider supports grouping, this is the list of group names.
		/// </summary>
		/// <returns></returns>
		List<string> GetGroupList();

		/// <summary>
		/// Returns the list of contacts
		/// </summary>
		/// <returns></returns>
		List<string> GetContactList();

		/// <summary>
		/// Does it support smart share
		/// </summary>
		/// <returns></returns>
		bool IsSupportSmartShare();

		/// <summary>
		/// Prepares the pending file to be uploaded on a specified channel
		/// </summary>
		bool PrepareShareFile(string shareFilePath = null);

		/// <summary>
		/// Tells the plugin about user inputed message.
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
        bool PrepareShareInfo(string message, string shareFilePath = null);


        /// <summary>
        /// Sets the pending file to be uploaded to a specified group
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
		bool SelectGroupAndShare(string groupID);

		/// <summary>
		/// Sends a file URL over a specified social media or communications channel.
		/// </summary>
		/// <returns></returns>
		bool Share();

		/// <summary>
		/// Sets the pending file to be uploaded to a specified group of contacts
		/// </summary>
		bool SelectContactListAndShare(List<string> contactList);

		/// <summary>
		/// Setup the Share Error Info
		/// </summary>
		void SetupShareErrorInfo();

		/// <summary>
		/// Setup theShare result
		/// </summary>
		void ShareSucess();

		/// <summary>
		/// Get Temp folder path
		/// </summary>
		/// <returns></returns>
		string GetTempFolderPath();

		/// <summary>
		/// Does it support share
		/// </summary>
		/// <returns></returns>
		bool SupportShare();
		#endregion IM/SM Methods

		/// <summary>
		/// Sets the C++ implementation of IWzAddBook interface 
		/// </summary>
		/// <param name="wzAddrBook"></param>
		void SetWzAddrBook(IntPtr wzAddrBook);

		/// <summary>
		/// Sets the C++ implementation of instance pointer for WzAddrBook.dll 
		/// </summary>
		/// <param name="wzAddrBookHinst"></param>
		void SetWzAddrBookHinst(IntPtr wzAddrBookHinst);

		/// <summary>
		/// returns if an provider has been authorized
		/// </summary>
		/// <param name="providerId"></param>
		/// <returns></returns>
		bool IMIsAuthorized(int providerId);

		/// <summary>
		/// return if IM account has been validated
		/// </summary>
		/// <param name="providerId"></param>
		/// <returns></returns>
		bool IMIsAccountValid(int providerId);

		/// <summary>
		/// Performs login into IM provider
		/// </summary>
		/// <param name="providerId"></param>
		/// <returns></returns>
		bool IMLogin(int providerId);

		/// <summary>
		/// Gets the contact list for the IM provider
		/// </summary>
		/// <param name="providerId"></param>
		/// <param name="contactList"></param>
		/// <returns></returns>
		bool GetIMContactsList(int providerId, List<string> contactList);

		/// <summary>
		/// Process the file and message and selects who to sent them too.
		/// </summary>
		/// <param name="providerId"></param>
		/// <param name="profile"></param>
		/// <param name="contactIds"></param>
		/// <returns></returns>
		bool IMShare(int providerId, string profile, List<string> contactIds);

		/// <summary>
		/// Sets the Owner HWND so that legacy plug-ins can latch onto it
		/// </summary>
		/// <param name="owner"></param>
		void SetOwner(IntPtr owner);
	}
}
