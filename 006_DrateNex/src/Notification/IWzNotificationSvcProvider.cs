using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// A native module handle (the address book DLL's HINSTANCE), used by pointer only.
/// </summary>
internal struct HINSTANCE__
{
}

namespace EldaRex
{
    /// <summary>
    /// The host's notification provider as the bridge receives it (IWzNotificationSvcProvider*, one
    /// entry of the provider array the host hands a notification manager): a native object whose
    /// slot after its vtable holds a GCHandle of the provider's managed side, the way the module's
    /// download lists hold theirs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct IWzNotificationSvcProvider
    {
        IntPtr vtable_;
        IntPtr handle_;

        internal static INotificationSvcProvider Of(IWzNotificationSvcProvider* provider)
        {
            return provider == null ? null : (INotificationSvcProvider)GCHandle.FromIntPtr(provider->handle_).Target;
        }

        internal static INotificationSvcProvider Of(IntPtr provider)
        {
            return Of((IWzNotificationSvcProvider*)provider);
        }
    }

    /// <summary>
    /// What a notification manager asks of a provider of the host (a social media service or an IM
    /// client): the members the managers' IWpfNotificationManager calls forward to.
    /// </summary>
    public interface INotificationSvcProvider
    {
        /// <summary>1 an IM provider, 2 a social media provider (NotificationProviderType).</summary>
        int ProviderType { get; }
        string Name { get; }
        string ShortDescription { get; }
        string LongDescription { get; }
        /// <summary>The provider's icon (a WPF ImageSource).</summary>
        object Icon { get; }
        int ID { get; }
        int MaximumMessageLength { get; }
        bool IsAuthorized();
        bool Authorize();
        bool HasGroup();
        List<string> GetGroupList();
        List<string> GetContactList();
        bool IsSupportSmartShare();
        bool SupportShare();
        /// <summary>Shares the file (or the link, when it has one) with the message to a group or contacts.</summary>
        bool Share(string filePath, string uri, string message, string groupId, List<string> contactList);
    }
}
