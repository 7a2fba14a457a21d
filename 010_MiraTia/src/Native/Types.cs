using System;
using System.Runtime.InteropServices;

namespace MiraTia.API
{
    /// <summary>
    /// Encryption methods of the zip library. CRYPT_AES_256 is the other spelling of CRYPT_AES256.
    /// The values match the ones QuavoTorRegistry stores ("1", "2", "4").
    /// </summary>
    public enum Encryption
    {
        CRYPT_NONE = 0,
        CRYPT_CLASSIC = 1,
        CRYPT_AES128 = 2,
        CRYPT_AES256 = 4,
        CRYPT_AES_256 = CRYPT_AES256,
    }

    /// <summary>
    /// Compression methods; the values match the ones QuavoTorRegistry stores ("8", "-1").
    /// </summary>
    public enum Compression
    {
        DEFLATE = 8,
        BEST = -1,
    }

    /// <summary>
    /// The conversion a save-as-zip dialog reports as chosen.
    /// </summary>
    public enum ConversionFlag
    {
        NONE = 0,
        CONVERT_TO_PDF_SELECTED = 1,
        WATERMARK_PDF_SELECTED = 2,
        REMOVE_PERSONAL_DATA_DISABLED = 3,
    }

    /// <summary>
    /// Service provider ids of the extensions manager.
    /// </summary>
    public enum ElviNixProviderIDs
    {
        SPID_UNKNOWN = 0,
        SPID_DOC2PDF_TRANSFORM = 1,
        SPID_WATERMARK_TRANSFORM = 2,
        SPID_REMOVEPERSONALDATA_TRANSFORM = 3,
        SPID_CONVERTPHOTOS_TRANSFORM = 4,
        SPID_SIGN_PDF_TRANSFORM = 5,
        SPID_PDF2DOC_TRANSFORM = 6,
        SPID_IMAGE_RESIZE = 7,
    }

    /// <summary>
    /// Service provider capabilities.
    /// </summary>
    [Flags]
    public enum ElviNixProviderCaps
    {
        SPC_TRANSFORM = 0x1,
        SPC_STORAGE = 0x2,
    }

    public enum TRANSFORM_USAGE_CONTEXT
    {
        TUC_DEFAULT = 0,
    }

    public enum WzSetSelectedOptions
    {
        SSO_DEFAULT = 0,
    }

    public enum EldaRexImageSizes
    {
        WIS_SMALL192 = 0,
    }

    /// <summary>
    /// Wizard page types of the provider options dialog (the same values stand as IMClient's
    /// internal enum in 020_IMClient/src/FlatUI.cs).
    /// </summary>
    public enum WzWizardPageTypes
    {
        WPT_NOT_USED = 0,
        WPT_FIRST_PAGE = 1,
        WPT_MID_PAGE = 2,
        WPT_LAST_PAGE = 3,
        WPT_ONLY_PAGE = 4,
    }

    public enum PKCStatus
    {
        PKC_OK = 0,
    }

    public enum ZECStatus
    {
        ZEC_OK = 0,
    }

    public enum ValidateFileFlag
    {
        VFNF_NO_PATH = 1,
    }

    /// <summary>
    /// Result of ValidateFilespec; callers also name it ValidationResult (a global alias in
    /// MiraTia.csproj).
    /// </summary>
    public enum ValidateFileResult
    {
        VNFR_OK = 0,
        VNFR_INVALID = 1,
    }

    public enum SendSetting
    {
        ZIPSEND_NEVER = 0,
        ZIPSEND_ALWAYS = 1,
        ZIPSEND_LIMIT = 2,
    }

    public enum UpdatePeriod
    {
        DAY = 1,
        WEEK = 7,
    }

    public enum AppendFileName
    {
        none,
        dateyy,
        dateyyyy,
        time,
        datetime,
    }

    /// <summary>
    /// The file the save-as-zip cloud picker chose: folder (or cloud path) and file name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WzPickerExtensionSavedFile
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string path;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string name;
    }

    /// <summary>
    /// The picker's extension pane: its description in, the values of its controls out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WzPickerExtensionOptions
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string pickerExtension;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string controlValues;
    }

    /// <summary>
    /// A cloud item: the provider it lives in, and its name and path there.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WzCloudItem4
    {
        public ElviNixProviderIDs Id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string path;
    }

    /// <summary>
    /// A signed-in cloud account of a provider.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WzProfile2
    {
        public ElviNixProviderIDs Id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string authId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string nickname;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WzCloudProviderCapsEx
    {
        public uint caps;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ZECUserInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string email;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ZenlaRoUrlParam
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string source;
    }
}
