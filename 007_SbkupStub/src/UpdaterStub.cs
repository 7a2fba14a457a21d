using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace SbkupStub
{
    /// <summary>
    /// Cloud server replies these status of download component
    /// </summary>
    public enum DStatus
    {
        /// <summary>
        /// By default, cloud doesn't return any status.
        /// </summary>
        none,
        /// <summary>
        /// Cloud start downloading component
        /// </summary>
        started,
        /// <summary>
        /// Cannot connect to cloud server
        /// </summary>
        notConnect,
        /// <summary>
        /// Download component failed
        /// </summary>
        failed,
        /// <summary>
        /// Download component success
        /// </summary>
        success,
        /// <summary>
        /// Download comonent complete. cloud recieved file
        /// </summary>
        complete,
        /// <summary>
        /// Downloading
        /// </summary>
        downloading,
        /// <summary>
        /// Download component abort by cloud
        /// </summary>
        aborted,
        /// <summary>
        /// Is connecting
        /// </summary>
        connecting,
        /// <summary>
        /// Is connected
        /// </summary>
        connected,
        /// <summary>
        /// Download timeout
        /// </summary>
        timeout
    };
    public enum DotNetVer
    {
        DotNet35,
        DotNet46,
        DotNet461
    };

    /// <summary>
    /// value enumerates package options
    /// </summary>
    public enum PackageOptions
    {
        /// <summary>
        /// Each option is its own bit, so options can be OR-combined into one value, e.g. Copy |
        /// Install = 0x03.
        /// </summary>
        Copy = 0x01,
        Install = 0x02,
        Remove = 0x04,
        /// <summary>
        /// NoRemove and NoUninstall take separate bits, so a combined value can hold both an option
        /// and its "No" form.
        /// </summary>
        NoRemove = 0x08,
        Uninstall = 0x10,
        NoUninstall = 0x20
    };


    /// <summary>
    /// Registry API access mode definition
    /// </summary>
    public enum RegSAM
    {
        /// <summary>
        /// These values are the Windows registry access-mask rights, so a member can be passed
        /// straight to the native registry calls as a desired-access mask.
        /// </summary>
        QueryValue = 0x0001,
        SetValue = 0x0002,
        CreateSubKey = 0x0004,
        EnumerateSubKeys = 0x0008,
        Notify = 0x0010,
        CreateLink = 0x0020,
        /// <summary>
        /// WOW64_32Key (0x0200) is the higher bit and WOW64_64Key (0x0100) the lower one, so the
        /// declaration order does not follow the bit order.
        /// </summary>
        WOW64_32Key = 0x0200,
        WOW64_64Key = 0x0100,
        /// <summary>
        /// WOW64_Res is WOW64_32Key | WOW64_64Key (0x0200 | 0x0100 = 0x0300) and serves as a mask
        /// for both view bits.
        /// </summary>
        WOW64_Res = 0x0300,
        /// <summary>
        /// Read is 0x20000 plus QueryValue | EnumerateSubKeys | Notify (0x01 + 0x08 + 0x10 = 0x19).
        /// Execute has the same value, so the two names cannot be told apart at run time.
        /// </summary>
        Read = 0x00020019,
        /// <summary>
        /// Write is 0x20000 plus SetValue | CreateSubKey (0x02 + 0x04 = 0x06).
        /// </summary>
        Write = 0x00020006,
        Execute = 0x00020019,
        /// <summary>
        /// AllAccess holds all six low rights (0x3F) plus the upper bits 0xF0000.
        /// </summary>
        AllAccess = 0x000f003f
    };


    /// <summary>
    /// DStatus of Download
    /// </summary>
    public delegate void UpdateDelegate(string Message, DStatus Status, long FullSize, long CurrentBytes, TimeSpan EstimatedTimeLeft);

    //This ComponentID is to define the components we have for now
    /// <summary>
    /// Component identification
    /// </summary>
    public enum ComponentID
    {
        /// <summary>
        /// Invalid 
        /// </summary>
        UnKnown = 0,
        /// <summary>
        /// Pdf printing component
        /// </summary>
        PdfUtil = 1,
        /// <summary>
        /// Icon extraction component
        /// </summary>
        ImgUtil = 2,
        /// <summary>
        /// SBkup DotNet component
        /// </summary>
        Sbkup = 3, //This id is for DotNet SBKup and cloud client.
        /// <summary>
        /// SBkup plugin for QuavoTor
        /// </summary>
        QuavoTor = 4
    };

    //This AppID is to define the application that asks for components
    /// <summary>
    /// Application Identification
    /// </summary>
    public enum AppID
    {
        /// <summary>
        /// UnKnown is 0, so an unset or default AppID reads as UnKnown.
        /// </summary>
        UnKnown = 0,
        QuavoTor = 1
    };

    // This enum defines whether or not auto detection should be used
    /// <summary>
    /// Proxy Settings usage
    /// </summary>
    public enum UseProxy
    {
        /// <summary>
        /// NotUseProxy means auto detect.
        /// </summary>
        NotUseProxy,

        /// <summary>
        /// UseDefaultProxy means explicitly use proxy provided by InternetExplorer. This should be used when NotUseProxy
        /// fails due to user/machine authentication reasons.
        /// </summary>
        UseDefaultProxy,

        /// <summary>
        /// UseProxy means use proxy exclusively configured as part of the component package. This should be used when
        /// UseDefaultProxy or NotUseDefaultProxy fails due to user/machine proxy configuration reasons.
        /// </summary>
        UseProxy
    };

}
