using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Windows;
using Microsoft.Win32;
using System.Security.Principal;
using DormeTix;

namespace DormeTix
{
    #region Delegates
    //委托
    public delegate void  UpdateDelegate(String Message, DStatus Status, Int64 FullSize, Int64 CurrentBytes, TimeSpan EstimatedTimeLeft);

    #endregion


    /// <summary>
    /// Values follow declaration order from 0, so inserting a member renumbers every later one.
    /// </summary>
    public enum  DStatus : int
    {
        none,             //initializing state   
        started,         // started
        notConnect,      // not connect
        failed,          //error 
        success,         //success
        complete,        //complete 
        downloading,     //downloading   
        aborted,         //aborted
        connecting,      //connecting   
        connected,       // already connected 
        timeout          //timeout 
    };
    public enum  InstallErrorHandle : int
    {
        NoError = 0,
        UnknowError,
        FileNotExist,
        DiskFull,
        Failure,
        Abort,
        CRCError,
        VolumeReadOnly,
        NoNetwork,
        Cancelled,
        Running,
        Reboot,
        OtherInstalling,
    }

    public enum TaskFrequency
    {
        Daily,
        Weekly,
        Monthly,
    }

    /// <summary>
    /// Read and Execute share 131097 (0x20019 = 0x20000 | 0x19), so ToString cannot tell them
    /// apart. Write is 0x20006, AllAccess is 0xF003F, and WOW64_Res ORs both WOW64 bits.
    /// </summary>
    public enum RegSAM
    {
        // Summary:
        //     Required to query the values of a registry key.
        QueryValue = 0x0001,
        //
        // Summary:
        //     Required to create, delete, or set a registry value.
        SetValue = 0x0002,
        // Summary:
        //     Required to create a subkey of a registry key.
        CreateSubKey = 0x0004,
        // Summary:
        //     Required to enumerate the subkeys of a registry key.
        EnumerateSubKeys = 0x0008,
        // Summary:
        //     Required to request change notifications for a registry key or for subkeys
        //     of a registry key.
        Notify = 0x0010,
        // Summary:
        //     Reserved for system use.
        CreateLink = 0x0020,
        // Summary:
        //     Indicates that an application on 64-bit Windows should operate on the 32-bit
        //     registry view. For more information, see Accessing an Alternate Registry
        //     View.
        //     This flag is ignored by 32-bit Windows.
        WOW64_32Key = 0x0200,
        // Summary:
        //     Indicates that an application on 64-bit Windows should operate on the 64-bit
        //     registry view. For more information, see Accessing an Alternate Registry
        //     View.
        //     This flag is ignored by 32-bit Windows.
        WOW64_64Key = 0x0100,
        // Summary:
        //     Indicates that an application on 64-bit Windows should operate on the 32-bit
        //     registry view. For more information, see Accessing an Alternate Registry
        //     View.
        //     This flag is ignored by 32-bit Windows.
        WOW64_Res = 0x0300,
        // Summary:
        //     Combines the STANDARD_RIGHTS_READ, KEY_QUERY_VALUE, KEY_ENUMERATE_SUB_KEYS,
        //     and KEY_NOTIFY values.
        Read = 131097,
        // Summary:
        //     Combines the STANDARD_RIGHTS_WRITE, KEY_SET_VALUE, and KEY_CREATE_SUB_KEY
        //     access rights.
        Write = 131078,
        // Summary:
        //     Equivalent to KEY_READ.
        Execute = 131097,
        // Summary:
        //     Combines the STANDARD_RIGHTS_REQUIRED, KEY_QUERY_VALUE, KEY_SET_VALUE, KEY_CREATE_SUB_KEY,
        //     KEY_ENUMERATE_SUB_KEYS, KEY_NOTIFY, and KEY_CREATE_LINK access rights.
        AllAccess = 983103,
    }
    public enum RegWow64Options
    {
        // Summary:
        //     No WOW64 options selected.
        None = 0,
        // Summary:
        //     Indicates that an application on 64-bit Windows should operate on the 64-bit
        //     registry view. For more information, see Accessing an Alternate Registry
        //     View.
        //     This flag is ignored by 32-bit Windows.
        KEY_WOW64_64KEY = 0x0100,
        //
        // Summary:
        //     Indicates that an application on 64-bit Windows should operate on the 32-bit
        //     registry view. For more information, see Accessing an Alternate Registry
        //     View.
        //     This flag is ignored by 32-bit Windows.
        KEY_WOW64_32KEY = 0x0200,
    }

    /// <summary>
    /// UnKnown is 0, the value of an unset field.
    /// </summary>
    public enum AppID
    {
        UnKnown,
        QuavoTor
    }

    public enum ComponentID
    {
        UnKnown,
        PdfUtil,
        ImgUtil,
        Sbkup,
        AsposeLibs,
        DormeTix,
    }

    /// <summary>
    /// Bit values meant to be combined with |. Without [Flags], ToString of a combination prints
    /// the number.
    /// </summary>
    public enum PackageOptions
    {
        Copy = 0x01,
        Install = 0x02,
        Remove = 0x04,
        NoRemove = 0x08,
        Uninstall = 0x10,
        NoUninstall = 0x20,
    }
    public enum DotNetVer
    {
        DotNet35,
        DotNet46,
        DotNet461
    }

    // 传输类型设置
    public enum UseProxy
    {
        // 不使用代理
        NotUseProxy = 0,
        // 使用默认代理
        UseDefaultProxy = 1,
        // 使用代理
        UseProxy = 2            
    }

    /// <summary>
    /// Same numbers as RegSAM.Read and RegSAM.Write.
    /// </summary>
    public enum RegistryRights
    {
        ReadKey = 131097,
        WriteKey = 131078
    }
    /// <summary>
    /// A value type, so assigning an item copies all five fields.
    /// </summary>
    public struct TaskItem
    {
        public string name;
        public TaskFrequency frequency;
        public bool promptUser;
        public string filePath;
        public string cmdline;
    }

}
