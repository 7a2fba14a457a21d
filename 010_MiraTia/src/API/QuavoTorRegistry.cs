/*
 * Reads and writes the add-in's settings as string values in the Windows registry. Per-user
 * settings live under HKEY_CURRENT_USER and administrator policies under HKEY_LOCAL_MACHINE.
 * SetRegistryLocation builds the per-user, language and policy key paths from one location name,
 * and most properties depend on it having run first. Nearly every property goes through
 * GetRegistryValue and SetRegistryValue, which open the key on each call and keep no handle
 * between calls; getters and setters convert, clamp or default the stored strings. Some settings
 * also combine the stored value with policy values, installed version checks or transform-provider
 * support, and a few policy reads use native calls to look in both the 64-bit and 32-bit registry
 * views.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MiraTia.API
{
    /// <summary>
    /// Registry access to QuavoTor Courier.
    /// </summary>
    public static class QuavoTorRegistry
    {
        /// <summary>
        /// Prefix for the location-based paths built in SetRegistryLocation; the trailing backslash
        /// lets the location name be appended directly.
        /// </summary>
        private const string PRE_ROOT_PATH = @"Software\QuaviNo\";
        /// <summary>
        /// Fixed path that does not depend on SetRegistryLocation; only ZipTemp reads from it.
        /// </summary>
        private const string QUAVOTOR_DIRECTORIES_PATH = @"Software\QuaviNo\QuavoTor\directories";

        /// <summary>
        /// Per-user settings key used by nearly every outer property, so those properties fail
        /// while it is still null.
        /// </summary>
        private static string COURIER_PATH = null;
        /// <summary>
        /// Read only by Language.InstalledUILanguage, and there under HKEY_LOCAL_MACHINE rather
        /// than the current user.
        /// </summary>
        private static string LANGUAGE_PATH = null;
        /// <summary>
        /// Used by the Policy members that read through GetRegistryValue; AlwaysEncrypt,
        /// IsSupportEWP and DisableFileExpiration read their own fixed path instead.
        /// </summary>
        private static string COURIER_POLICY_PATH = null;

        public static AppendFileName NameAppend
        {
            get
            {
                string value = GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "NameAppend");
                AppendFileName appendName;

                // A missing or empty value gives none without trying to parse it.
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        // Enum.Parse is case-sensitive here and accepts either a member name or a
                        // number, so a name stored in a different case throws and falls back to
                        // none in the catch below.
                        appendName = (AppendFileName)System.Enum.Parse(typeof(AppendFileName), value);
                    }
                    catch
                    {
                        appendName = AppendFileName.none;
                    }
                }
                else
                {
                    return AppendFileName.none;
                }

                return appendName;
            }

            set
            {
                // Only these five members are written. Any other value, such as an integer cast to
                // the enum, leaves the stored value unchanged without an error.
                switch (value)
                {
                    case AppendFileName.dateyy:
                    case AppendFileName.dateyyyy:
                    case AppendFileName.time:
                    case AppendFileName.datetime:
                    case AppendFileName.none:
                        // Stored as the member name, which is the form the getter's Enum.Parse
                        // reads back.
                        SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "NameAppend", value.ToString());
                        break;
                    default:
                        break;
                }
            }
        }

        public static void SetRegistryLocation(string registryLoc)
        {
            // This must run before any member that uses COURIER_PATH, LANGUAGE_PATH or
            // COURIER_POLICY_PATH. Until then those paths are null. With a location of "X", the
            // paths are Software\QuaviNo\X\X, Software\QuaviNo\X\Langs and
            // Software\QuaviNo\X\Policies.
            COURIER_PATH = PRE_ROOT_PATH + registryLoc + "\\" + registryLoc;
            LANGUAGE_PATH = PRE_ROOT_PATH + registryLoc + "\\Langs";
            COURIER_POLICY_PATH = PRE_ROOT_PATH + registryLoc + "\\Policies";
        }

        public static Compression CompressionMethod
        {
            // Any stored value other than "-1", including a missing value, reads as DEFLATE.
            get { return StringToCompressionMethod(GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "CompressionMethod")); }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "CompressionMethod", CompressionMethodToString(value)); }
        }

        public static bool DuplicateReferences
        {
            // A missing value defaults to "0", so the setting reads false. Any stored string
            // except "0" counts as true, so "2" or "yes" also read true.
            get { return (GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DuplicateReferences") ?? "0") != "0"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DuplicateReferences", value ? "1" : "0"); }
        }

        public static Encryption EncryptionMethod
        {
            // Stored as a code string; the converters below map "1" and "2" to the two older
            // methods and everything else to AES256.
            get { return StringToEncryptionMethod(GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "EncryptionMethod")); }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "EncryptionMethod", EncryptionMethodToString(value)); }
        }

        public static string DefaultZipName
        {
            get
            {
                string zipName = GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DefaultZipName");

                // The stored name is checked with ValidateFilespec on every read, so a value
                // edited by hand to something rejected under VFNF_NO_PATH reads as null instead of
                // being returned.
                return (zipName != null && Misc.ValidateFilespec(zipName, ValidateFileFlag.VFNF_NO_PATH) == ValidationResult.VNFR_OK) ? zipName : null;
            }

            set
            {
                // Names that fail validation are dropped without an error, and the earlier stored
                // value stays in place.
                if (Misc.ValidateFilespec(value, ValidateFileFlag.VFNF_NO_PATH) == ValidationResult.VNFR_OK)
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DefaultZipName", value);
                }
            }
        }

        public static string DefaultEncryptEmailName
        {
            get
            {
                // Uses the same validation as DefaultZipName, but the stored value is named
                // DefaultEncryptEmailZipName, which differs from the property name.
                string zipName = GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DefaultEncryptEmailZipName");

                return (zipName != null && Misc.ValidateFilespec(zipName, ValidateFileFlag.VFNF_NO_PATH) == ValidationResult.VNFR_OK) ? zipName : null;
            }

            set
            {
                if (Misc.ValidateFilespec(value, ValidateFileFlag.VFNF_NO_PATH) == ValidationResult.VNFR_OK)
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DefaultEncryptEmailZipName", value);
                }
            }
        }

        public static bool SingleAttachFileName
        {
            // Defaults to true when the value is missing, unlike DuplicateReferences and
            // UsePromptedZipping, which default to false.
            get { return (GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SingleAttachFileName") ?? "1") != "0"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SingleAttachFileName", value ? "1" : "0"); }
        }

        public static bool UsePromptedZipping
        {
            get { return (GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UsePromptedZipping") ?? "0") != "0"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UsePromptedZipping", value ? "1" : "0"); }
        }

        public static bool SingleUseSubjectFileName
        {
            get { return (GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SingleUseSubjectFileName") ?? "0") != "0"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SingleUseSubjectFileName", value ? "1" : "0"); }
        }

        public static bool UseSubjectFileName
        {
            get { return (GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UseSubjectFileName") ?? "0") != "0"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UseSubjectFileName", value ? "1" : "0"); }
        }

        public static bool SingleAttachConversion
        {
            // A missing or empty value reads as true. Otherwise only "1" counts, so a stored "2"
            // reads false, unlike the "anything but 0" rule of the neighbouring properties.
            get { string value = GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SingleAttachConversion"); return string.IsNullOrEmpty(value) || value == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SingleAttachConversion", value ? "1" : "0"); }
        }

        public static bool NameFromDate
        {
            // A missing value defaults to "1", so names are taken from the date unless a "0" has
            // been stored.
            get { return (GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "NameFromDate") ?? "1") != "0"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "NameFromDate", value ? "1" : "0"); }
        }

        public static bool UseAltExt
        {
            // Only the exact string "1" is true, so a missing value reads false.
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UseAltExt") == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UseAltExt", value ? "1" : "0"); }
        }
        public static string AltExt
        {
            // The stored form has no leading dot. ReadExtension adds it back and returns null for
            // a bad, zip or zipx extension; for example, a stored "txt" reads as ".txt".
            get { return ReadExtension(GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AltExt")); }
            // WriteExtension strips the dot before storing. For null, invalid, zip or zipx input
            // it returns an empty string, so ".ZIPX" is stored as "".
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AltExt", WriteExtension(value)); }
        }

        public static string ExcludedExt
        {
            // Returned as stored, with no extension parsing. A missing value gives null, unlike
            // AlwaysExcludeExt, which gives an empty string.
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "ExcludedExt"); }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "ExcludedExt", value); }
        }
        public static string AlwaysExcludeExt
        {
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AlwaysExcludeExt") ?? string.Empty; }
            // The setter calls ToString on the value, so a null value throws before anything is
            // written.
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AlwaysExcludeExt", value.ToString()); }
        }

        public static int MinimumSize
        {
            get
            {
                int value;
                try
                {
                    // int.Parse throws on a missing value (null) or on text that is not a number.
                    // The empty catch then falls through to the default of 0.
                    value = int.Parse(GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "MinimumSize"));
                    if (value >= 0 && value <= 32766)
                    {
                        return value;
                    }
                    else
                    {
                        // Out-of-range stored numbers are clamped rather than rejected: "-4" reads
                        // as 0 and "40000" reads as 32766.
                        return value < 0 ? 0 : 32766;
                    }
                }
                catch { }

                return 0;
            }
            set
            {
                // The setter clamps the same way, so this property never writes a value outside 0
                // to 32766.
                if (value >= 0 && value <= 32766)
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "MinimumSize", value.ToString());
                }
                else
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "MinimumSize", value < 0 ? "0" : "32766");
                }
            }
        }

        public static int PromptSizeLimit
        {
            get
            {
                int value;
                try
                {
                    value = int.Parse(GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "PromptSizeLimit"));
                    // The range is 1 to 32766. The parse-failure default of 5 differs from the
                    // lower clamp, so a missing value reads 5 while a stored "0" reads 1.
                    if (value >= 1 && value <= 32766)
                    {
                        return value;
                    }
                    else
                    {
                        return value < 1 ? 1 : 32766;
                    }
                }
                catch { }

                return 5;
            }

            set
            {
                if (value >= 1 && value <= 32766)
                {
                    // Values outside the range are clamped before writing, matching the getter, so
                    // 0 is stored as "1".
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "PromptSizeLimit", value.ToString());
                }
                else
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "PromptSizeLimit", value < 1 ? "1" : "32766");
                }
            }
        }

        public static int PromptAttachLimit
        {
            get
            {
                int value;
                try
                {
                    value = int.Parse(GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "PromptAttachLimit"));
                    // The range is 2 to 32766 and the parse-failure default is 5. A stored "1"
                    // therefore reads 2, and a missing value reads 5.
                    if (value >= 2 && value <= 32766)
                    {
                        return value;
                    }
                    else
                    {
                        return value < 2 ? 2 : 32766;
                    }
                }
                catch { }

                return 5;
            }
            set
            {
                if (value >= 2 && value <= 32766)
                {
                    // The setter clamps to the same bounds before writing.
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "PromptAttachLimit", value.ToString());
                }
                else
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "PromptAttachLimit", value < 2 ? "2" : "32766");
                }
            }
        }

        public static bool UsePromptSizeLimit
        {
            // Only the exact string "1" turns the limit on; a missing value reads false.
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UsePromptSizeLimit") == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UsePromptSizeLimit", value ? "1" : "0"); }
        }
        public static bool UsePromptAttachLimit
        {
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UsePromptAttachLimit") == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "UsePromptAttachLimit", value ? "1" : "0"); }
        }

        /// <summary>
        /// The result merges the administrator's AdminSendItem policy with the user's SendItem
        /// value. Policy 3 or 4 forces the answer, a user value decides next, and policy 1 or 2
        /// only supplies the default when no user value exists.
        /// </summary>
        public static bool AutoZip
        {
            get
            {
                // Read before the policy checks, but used only when no forcing policy applies.
                string value = GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SendItem");

                // AdminSendItem 3 and 4 force the result whatever the user stored; these are the
                // same two values that make DisableAttachZipping true.
                if (QuavoTorRegistry.Policy.AdminSendItem == 3)
                {
                    return true;
                }
                else if (QuavoTorRegistry.Policy.AdminSendItem == 4)
                {
                    return false;
                }

                // Any non-empty user value other than "0" counts as on.
                if (!string.IsNullOrEmpty(value)) { return value != "0"; }

                // With no user value, policy 1 or 2 sets the default, and any other policy value
                // falls to true; this includes 0 from a missing policy. Example: policy 2 with no
                // stored SendItem gives false, but policy 2 with a stored "1" gives true.
                if (QuavoTorRegistry.Policy.AdminSendItem == 1)
                {
                    return true;
                }
                else if (QuavoTorRegistry.Policy.AdminSendItem == 2)
                {
                    return false;
                }
                return true;
            }
            set
            {
                // While a policy forces the value, the write is skipped, so the user's choice is
                // not recorded at all.
                if (!DisableAttachZipping)
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "SendItem", value ? "1" : "0");
                }
            }
        }

        /// <summary>
        /// Combines the specified values to produce an integer version number.
        /// </summary>
        /// <param name="lowPart">Low product version part.</param>
        /// <param name="highPart">High product version part.</param>
        private static int MakeLong(short lowPart, short highPart)
        {
            // Casting lowPart to ushort keeps its 16 bits without sign extension, so a short of -1
            // contributes 0xFFFF rather than setting the high bits.
            return ((ushort)lowPart) | ((int)highPart << 16);
        }


        public static bool IsSupportS4DEL
        {
            get
            {
                uint minVersion, maxVersion;
                // Only maxVersion from this call takes part in the check below.
                Misc.GetWZVerRangeForExpress(out minVersion, out maxVersion);

                uint curVersion, buildVersion;
                curVersion = Misc.GetQuavoTorVersionInfo(out buildVersion);

                // MakeLong(5, 22) puts 22 in the high 16 bits and 5 in the low bits, giving a
                // lower bound of 22 × 65536 + 5 = 1441797. The upper bound is exclusive.
                // Enterprise installs skip the version test, but the file-expiration policy can
                // still turn the result off.
                return (Misc.IsEnterprise() || (curVersion >= MakeLong(5, 22) && curVersion < maxVersion && buildVersion != 1)) && !Policy.DisableFileExpiration;
            }
        }

        public static bool ExpireFiles
        {
            // Only "1" turns expiry on; a missing value reads false.
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "ExpireFiles") == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "ExpireFiles", value ? "1" : "0"); }
        }

        public static int ExpireFilesDays
        {
            get
            {
                try
                {
                    // The stored value uses the name S4DelExpireDays, not the property name.
                    int value = int.Parse(GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "S4DelExpireDays"));
                    if (value >= 0 && value <= 1825)
                    {
                        return value;
                    }
                    else
                    {
                        // Negative stored values fall back to 30 rather than being clamped to 0:
                        // "-1" reads 30, "2000" reads 1825, and "0" stays 0. A missing or
                        // non-numeric value also gives 30 through the catch.
                        return value < 0 ? 30 : 1825;
                    }
                }
                catch (Exception)
                {
                    return 30;
                }
            }

            set
            {
                if (value >= 0 && value <= 1825)
                {
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "S4DelExpireDays", value.ToString());
                }
                else
                {
                    // The setter applies the same mapping, so -5 is written as "30" and 5000 as
                    // "1825".
                    SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "S4DelExpireDays", value < 0 ? "30" : "1825");
                }
            }
        }

        public static bool DisableAttachZipping
        {
            get
            {
                // True exactly when AdminSendItem forces AutoZip; the AutoZip setter checks this
                // to skip its write.
                if (QuavoTorRegistry.Policy.AdminSendItem == 3 || QuavoTorRegistry.Policy.AdminSendItem == 4)
                {
                    return true;
                }
                return false;
            }
        }

        public static bool AutoEncrypt
        {
            // Only "1" turns this on, so a missing value reads false.
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoEncrypt") == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoEncrypt", value ? "1" : "0"); }
        }

        public static bool AutoEncryptEmail
        {
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoEncryptEmail") == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoEncryptEmail", value ? "1" : "0"); }
        }

        public static bool AutoResizeImage
        {
            get
            {
                // Each transform setting reads false while its provider lacks the transform
                // capability, even if "1" is stored. The setter still writes, so the stored choice
                // shows again once the provider supports the transform.
                if (!WXFLibApi.IsSupportProvider(ElviNixProviderIDs.SPID_IMAGE_RESIZE, ElviNixProviderCaps.SPC_TRANSFORM))
                    return false;
                return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoResizeImages") == "1";
            }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoResizeImages", value ? "1" : "0"); }
        }

        public static bool AutoWatermark
        {
            get
            {
                if (!WXFLibApi.IsSupportProvider(ElviNixProviderIDs.SPID_WATERMARK_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                    return false;
                return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoWatermark") == "1";
            }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoWatermark", value ? "1" : "0"); }
        }

        public static bool AutoConvertToPDF
        {
            get
            {
                if (!WXFLibApi.IsSupportProvider(ElviNixProviderIDs.SPID_DOC2PDF_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                {
                    return false;
                }
                return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoConvertPDF") == "1";
            }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoConvertPDF", value ? "1" : "0"); }
        }

        public static bool AutoConvertPhotos
        {
            get
            {
                if (!WXFLibApi.IsSupportProvider(ElviNixProviderIDs.SPID_CONVERTPHOTOS_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                {
                    return false;
                }
                // The library file must also exist in the folder Path.GetDirectoryName gives for
                // the application base directory. Both the provider and the file are checked on
                // every read.
                string wca = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), "Aspose.Imaging.dll");
                return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoConvertPhotos") == "1" && File.Exists(wca);
            }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoConvertPhotos", value ? "1" : "0"); }
        }

        public static bool AutoRemoveInfo
        {
            get
            {
                if (!WXFLibApi.IsSupportProvider(ElviNixProviderIDs.SPID_REMOVEPERSONALDATA_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                {
                    return false;
                }

                // Same pattern as AutoConvertPhotos: provider support, the stored "1" and the
                // presence of this library must all hold for the setting to read true.
                string wca = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), "GroupDocs.Metadata.dll");
                return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoRemoveInfo") == "1" && File.Exists(wca);
            }
            set
            {
                SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoRemoveInfo", value ? "1" : "0");
            }
        }

        public static bool AutoSignPDFs
        {
            get
            {
                // Reads false while the provider cannot sign PDFs, regardless of the stored value.
                if (!WXFLibApi.IsSupportProvider(ElviNixProviderIDs.SPID_SIGN_PDF_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                {
                    return false;
                }
                return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoSignPDFs") == "1";
            }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoSignPDFs", value ? "1" : "0"); }
        }

        public static bool AutoConvertFromPDF
        {
            get
            {
                // Reads false while the PDF-to-document provider is missing, regardless of the
                // stored value.
                if (!WXFLibApi.IsSupportProvider(ElviNixProviderIDs.SPID_PDF2DOC_TRANSFORM, ElviNixProviderCaps.SPC_TRANSFORM))
                {
                    return false;
                }
                return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoConvertFromPDF") == "1";
            }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "AutoConvertFromPDF", value ? "1" : "0"); }
        }

        public static string ZipTemp
        {
            // Read-only and independent of SetRegistryLocation; null when the key or value is
            // missing.
            get { return GetRegistryValue(Registry.CurrentUser, QUAVOTOR_DIRECTORIES_PATH, "ZipTemp"); }
        }

        public static bool IncludeIRMCheck
        {
            // Read-only, and only "1" counts, so a missing value reads false.
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "IncludeIRMCheck") == "1"; }
        }

        public static bool ShowALF
        {
            // True unless the value is exactly "0", so a missing value shows the dialog. The
            // stored value is named ShowOversizedAttachmentDialog, not after the property.
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "ShowOversizedAttachmentDialog") != "0"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "ShowOversizedAttachmentDialog", value ? "1" : "0"); }
        }

        public static int InstallTime
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(COURIER_PATH))
                {
                    DateTimeFormatInfo f = new DateTimeFormatInfo();
                    f.ShortDatePattern = "MM/dd/yyyy";

                    DateTime versionDate = Convert.ToDateTime(key.GetValue("VersionDate") as string, f);
                    DateTime refVersionDate = new DateTime(1601, 1, 1, 0, 0, 0, 0);
                    return versionDate.Day - refVersionDate.Day;
                }
            }
        }

        public static bool SupportedQuavoTorInstallation
        {
            get
            {
                // Recomputed on every read from the installed version; nothing is cached.
                return CheckQuavoTorInstallation();
            }
        }

        private static bool CheckQuavoTorInstallation()
        {
            uint minVersion, maxVersion;
            Misc.GetWZVerRangeForExpress(out minVersion, out maxVersion);

            uint curVersion, buildVersion;
            curVersion = Misc.GetQuavoTorVersionInfo(out buildVersion);

            // Both bounds are inclusive here, so a version equal to minVersion or maxVersion
            // passes.
            if (curVersion < minVersion || curVersion > maxVersion)
                return false;
            else
                return true;
        }

        private static Compression StringToCompressionMethod(string method)
        {
            return method == "-1" ? Compression.BEST : Compression.DEFLATE; // Since only support Best and Normal mode, if not choose best mode, will force choose normal mode.
        }

        private static string CompressionMethodToString(Compression method)
        {
            // Only BEST is written as "-1"; every other member is written as "8".
            return method == Compression.BEST ? "-1" : "8";
        }

        private static Encryption StringToEncryptionMethod(string method)
        {
            // Anything other than "1" or "2", including null, "0" and "4", reads as AES256.
            return
                method == "1" ? Encryption.CRYPT_CLASSIC :
                method == "2" ? Encryption.CRYPT_AES128 :
                Encryption.CRYPT_AES256;
        }

        private static string EncryptionMethodToString(Encryption method)
        {
            // Members other than the three listed are written as "0".
            return
                method == Encryption.CRYPT_CLASSIC ? "1" :
                method == Encryption.CRYPT_AES128 ? "2" :
                method == Encryption.CRYPT_AES256 ? "4" :
                "0";
        }

        private static SendSetting StringToSendSetting(string setting)
        {
            // Missing or unknown values, as well as "2", read as ZIPSEND_LIMIT.
            return
                setting == "0" ? SendSetting.ZIPSEND_NEVER :
                setting == "1" ? SendSetting.ZIPSEND_ALWAYS :
                SendSetting.ZIPSEND_LIMIT;
        }

        private static string SendSettingToString(SendSetting setting)
        {
            // ZIPSEND_LIMIT and any other member are written as "2".
            return
                setting == SendSetting.ZIPSEND_NEVER ? "0" :
                setting == SendSetting.ZIPSEND_ALWAYS ? "1" :
                "2";
        }

        private static string GetRegistryValue(RegistryKey root, string path, string name)
        {
            // The key is opened read-only and disposed before returning. A null path, as before
            // SetRegistryLocation runs, makes OpenSubKey throw ArgumentNullException. A missing
            // key gives null, and the as cast turns a value of a non-string type, such as a DWORD,
            // into null as well.
            using (RegistryKey key = root.OpenSubKey(path))
            {
                return key != null ? key.GetValue(name) as string : null;
            }
        }

        private static void SetRegistryValue(RegistryKey root, string path, string name, string value)
        {
            // CreateSubKey opens the key for writing and creates any missing keys along the path;
            // SetValue with a string stores a REG_SZ value. A null value makes SetValue throw
            // ArgumentNullException.
            using (RegistryKey key = root.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Worked examples: " a.b " passes the character check, becomes ".a.b" after trimming and
        /// prefixing, and Path.GetExtension keeps only the last part, ".b". An input of only spaces
        /// becomes "." and then an empty extension, which returns null. The character check runs
        /// before trimming, and spaces are legal file-name characters.
        /// </summary>
        public static string ReadExtension(string ext, bool filterZip = true)
        {
            // Cannot contain illegal characters.
            if (ext == null || ext.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;

            // All beginning and trailing whitespace stripped.
            ext = Path.GetExtension("." + ext.Trim());

            // Cannot be empty.
            if (ext.Length == 0) return null;

            // Lower-casing is used only for the comparison. The returned extension keeps the
            // caller's case, so "TXT" returns ".TXT".
            string extLower = ext.ToLower();

            // Cannot be ".zip" or ".zipx".
            if (filterZip)
            {
                if (extLower == ".zip" || extLower == ".zipx")
                    return null;
            }

            // A single leading “.” required.
            return ext;
        }

        /// <summary>
        /// Runs the same checks as ReadExtension, but every rejection returns an empty string
        /// instead of null, so SetRegistryValue always receives a non-null string. Example: " .txt
        /// " trims to ".txt", becomes "..txt", Path.GetExtension yields ".txt", and "txt" is
        /// returned.
        /// </summary>
        public static string WriteExtension(string ext, bool filterZip = true)
        {
            // Cannot contain illegal characters.
            if (ext == null || ext.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return string.Empty;

            // All beginning and trailing whitespace stripped.
            ext = Path.GetExtension("." + ext.Trim());

            // Cannot be empty.
            if (ext.Length == 0) return string.Empty;

            string extLower = ext.ToLower();

            // Cannot be ".zip" or ".zipx".
            if (filterZip)
            {
                if (extLower == ".zip" || extLower == ".zipx")
                    return string.Empty;
            }

            // No leading “.”.
            return ext.Substring(1);
        }

        public static bool IsExpressForOutlookEnabled
        {
            get
            {
                // Only tests that this key can be opened under HKEY_LOCAL_MACHINE in the 64-bit
                // view; none of its values are read.
                return CheckRegistrykey64(@"Software\QuaviNo\QuavoTor Express for Outlook");
            }
        }

        public static bool DefaultAttachmentOptionDialogViewed
        {
            get { return GetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DefaultAttachmentOptionDialogViewed") == "1"; }
            set { SetRegistryValue(Registry.CurrentUser, COURIER_PATH, "DefaultAttachmentOptionDialogViewed", value ? "1" : "0"); }
        }

        #region AdditionalTools

        private static bool CheckRegistrykey64(string path)
        {
            const int _KEY_READ = 0x00020019;
            const int _KEY_WOW64_64KEY = 0x00000100;
            // KEY_WOW64_64KEY makes a 32-bit process open the 64-bit registry view instead of the
            // redirected 32-bit one.
            int samDesired = _KEY_READ | _KEY_WOW64_64KEY;
            IntPtr hKey = IntPtr.Zero;

            // A return of 0 is ERROR_SUCCESS. The handle is closed at once because only the key's
            // existence matters.
            if (NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, path, 0, samDesired, out hKey) == 0)
            {
                NativeMethods.RegCloseKey(hKey);
                return true;
            }
            else
            {
                return false;
            }
        }

        private static string QueryStringValue(IntPtr regKey, string valueName)
        {
            const int REG_SZ = 1;
            const int MAX_PATH = 512;
            int lpType;
            StringBuilder sb = new StringBuilder(MAX_PATH);
            // The buffer holds 512 characters. buffSize gives RegQueryValueEx that size in bytes,
            // at two bytes per UTF-16 character.
            int buffSize = MAX_PATH * 2;

            // Any failure gives an empty string. This includes a missing value, one too large for
            // the buffer, and a type other than REG_SZ such as REG_EXPAND_SZ.
            if (NativeMethods.RegQueryValueEx(regKey, valueName, 0, out lpType, sb, ref buffSize) == 0 && lpType == REG_SZ)
            {
                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        private static class NativeMethods
        {
            /// <summary>
            /// The predefined HKEY_LOCAL_MACHINE handle. unchecked lets the constant, which exceeds
            /// int.MaxValue, be cast to int, so the handle is sign-extended when converted to
            /// IntPtr in a 64-bit process.
            /// </summary>
            public static readonly IntPtr HKEY_LOCAL_MACHINE = (IntPtr)unchecked((int)0x80000002L);

            /// <summary>
            /// CharSet.Unicode binds to the wide-character entry points, so path and value names
            /// pass as UTF-16 strings.
            /// </summary>
            [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
            internal static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, int dwOptions, int samDesired, out IntPtr phkResult);

            [DllImport("Advapi32.dll")]
            internal static extern int RegCloseKey(IntPtr hKey);

            [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
            internal static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, out int lpType, StringBuilder lpData, ref int lpcbData);
        }

        /// <summary>
        /// Registry access to QuavoTor Courier Policy.
        /// </summary>
        public static class Policy
        {
            /// <summary>
            /// Fixed path used by the three members that read both registry views through native
            /// calls. The other members use COURIER_POLICY_PATH and so depend on
            /// SetRegistryLocation.
            /// </summary>
            private const string QUAVOTOR_POLICY_PATH = @"Software\QuaviNo\QuavoTor\Policies";

            public static bool DisableZipOption
            {
                // Reads through Registry.LocalMachine in the process's default view, unlike the
                // native-call members below. Only "1" turns the policy on.
                get { return GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "DisableMsgEditZipOption") == "1"; }
            }

            public static int AdminSendItem
            {
                get
                {
                    try
                    {
                        // Returns 0 when the policy is missing or not a number; AutoZip and
                        // DisableAttachZipping react only to the values 1 to 4.
                        return int.Parse(GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "AdminSendItem"));
                    }
                    catch
                    {
                        return 0;
                    }
                }
            }

            public static bool AlwaysEncrypt
            {
                get
                {
                    bool alwaysEncrypt = false;
                    const int _KEY_READ = 0x00020019;
                    const int _KEY_WOW64_64KEY = 0x00000100;
                    const int _KEY_WOW64_32KEY = 0x00000200;
                    // samDesired opens the 64-bit view and samDesired64 opens the 32-bit view.
                    int samDesired = _KEY_READ | _KEY_WOW64_64KEY;
                    int samDesired64 = _KEY_READ | _KEY_WOW64_32KEY;
                    IntPtr hKey = IntPtr.Zero;

                    if (NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, QUAVOTOR_POLICY_PATH, 0, samDesired, out hKey) == 0)
                    {
                        // Because of the OR, a "1" in either view turns the policy on. Both views
                        // are checked every time, and a key that fails to open is skipped.
                        alwaysEncrypt = alwaysEncrypt || QueryStringValue(hKey, "AlwaysEncrypt") == "1";
                        NativeMethods.RegCloseKey(hKey);
                    }

                    if (NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, QUAVOTOR_POLICY_PATH, 0, samDesired64, out hKey) == 0)
                    {
                        alwaysEncrypt = alwaysEncrypt || QueryStringValue(hKey, "AlwaysEncrypt") == "1";
                        NativeMethods.RegCloseKey(hKey);
                    }

                    return alwaysEncrypt;
                }
            }
            public static bool NoEncryption
            {
                // Either an explicit policy of "1" or an allowed-methods result of CRYPT_NONE
                // disables encryption.
                get { return GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "NoEncryption") == "1" || Misc.AllowedEncryptMethods() == Encryption.CRYPT_NONE; }
            }

            public static bool EncryptEmails
            {
                // Encryption being disabled overrides this policy, so it reads false even when "1"
                // is stored.
                get { return !NoEncryption && GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "EncryptEmails") == "1"; }
            }

            public static bool NoUpdateChecking
            {
                // A missing value defaults to "1", so update checking stays off unless the policy
                // holds some other value.
                get { return (GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "NoUpdateChecking") ?? "1") == "1"; }
            }

            public static bool DisableAlwaysExcludeExt
            {
                // When AlwaysEncrypt is on, always-excluded extensions are disabled whatever this
                // key holds. Evaluating it costs two native key opens.
                get { return AlwaysEncrypt || GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "DisableAlwaysExcludeExt") == "1"; }
            }
            public static string AlwaysExcludeExt
            {
                // A missing value reads as empty, matching the per-user AlwaysExcludeExt.
                get { return GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "AlwaysExcludeExt") ?? string.Empty; }
            }

            public static bool IsSupportEWP
            {
                get
                {
                    bool supportEWP = false;
                    const int _KEY_READ = 0x00020019;
                    const int _KEY_WOW64_64KEY = 0x00000100;
                    const int _KEY_WOW64_32KEY = 0x00000200;
                    int samDesired = _KEY_READ | _KEY_WOW64_64KEY;
                    int samDesired64 = _KEY_READ | _KEY_WOW64_32KEY;
                    IntPtr hKey = IntPtr.Zero;

                    if (NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, QUAVOTOR_POLICY_PATH, 0, samDesired, out hKey) == 0)
                    {
                        // Any non-empty certificate value in the 64-bit view counts as support.
                        supportEWP = QueryStringValue(hKey, "EntX509Certificate") != "";
                        NativeMethods.RegCloseKey(hKey);
                    }

                    // The 32-bit view is read only when the 64-bit view gave no certificate. A
                    // missing key or value gives an empty string from QueryStringValue, which
                    // counts as no support.
                    if (!supportEWP && NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, QUAVOTOR_POLICY_PATH, 0, samDesired64, out hKey) == 0)
                    {
                        supportEWP = QueryStringValue(hKey, "EntX509Certificate") != "";
                        NativeMethods.RegCloseKey(hKey);
                    }
                    return supportEWP;
                }
            }

            public static bool DisableFileExpiration
            {
                get
                {
                    bool disableFileExpiration = false;
                    const int _KEY_READ = 0x00020019;
                    const int _KEY_WOW64_64KEY = 0x00000100;
                    const int _KEY_WOW64_32KEY = 0x00000200;
                    int samDesired = _KEY_READ | _KEY_WOW64_64KEY;
                    int samDesired64 = _KEY_READ | _KEY_WOW64_32KEY;
                    IntPtr hKey = IntPtr.Zero;

                    if (NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, QUAVOTOR_POLICY_PATH, 0, samDesired, out hKey) == 0)
                    {
                        // Only the exact string "1" disables expiration. IsSupportS4DEL checks
                        // this on every read.
                        disableFileExpiration = QueryStringValue(hKey, "DISABLEFILEEXPIRATION") == "1";
                        NativeMethods.RegCloseKey(hKey);
                    }

                    // As with IsSupportEWP, the 32-bit view is consulted only if the 64-bit view
                    // did not already set the policy.
                    if (!disableFileExpiration && NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, QUAVOTOR_POLICY_PATH, 0, samDesired64, out hKey) == 0)
                    {
                        disableFileExpiration = QueryStringValue(hKey, "DISABLEFILEEXPIRATION") == "1";
                        NativeMethods.RegCloseKey(hKey);
                    }

                    return disableFileExpiration;
                }
            }

            public static bool NoCAM
            {
                // Read through the location-based policy path; only "1" turns it on.
                get { return GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.COURIER_POLICY_PATH, "NoCAM") == "1"; }
            }
        }

        /// <summary>
        /// Registry access to shared ZipSend options.
        /// </summary>
        public static class ZipSend
        {
            /// <summary>
            /// Shared path outside the location-based keys, so these values do not depend on
            /// SetRegistryLocation.
            /// </summary>
            private const string COMMON_ZIPSEND_PATH = @"Software\QuaviNo\Common\ZipSend";

            public static SendSetting SendSetting
            {
                // Read and written through the outer converters, so a missing value reads as
                // ZIPSEND_LIMIT.
                get { return QuavoTorRegistry.StringToSendSetting(QuavoTorRegistry.GetRegistryValue(Registry.CurrentUser, COMMON_ZIPSEND_PATH, "SendSetting")); }
                set { QuavoTorRegistry.SetRegistryValue(Registry.CurrentUser, COMMON_ZIPSEND_PATH, "SendSetting", QuavoTorRegistry.SendSettingToString(value)); }
            }

            public static int MimimumSize
            {
                get
                {
                    try
                    {
                        // Negative, missing and non-numeric values all read as 5. There is no
                        // upper clamp, unlike the outer MinimumSize.
                        int value = int.Parse(GetRegistryValue(Registry.CurrentUser, COMMON_ZIPSEND_PATH, "MinimumSize"));
                        if (value >= 0)
                        {
                            return value;
                        }
                        return 5;
                    }
                    catch (Exception)
                    {
                        return 5;
                    }
                }

                set
                {
                    // Negative values are ignored and leave the stored value as it was.
                    if (value >= 0)
                    {
                        SetRegistryValue(Registry.CurrentUser, COMMON_ZIPSEND_PATH, "MinimumSize", value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Registry access to QuavoTor Courier update check.
        /// </summary>
        public static class Update
        {
            private const string COURIER_UPDATE_PATH = @"Software\QuaviNo\QuavoTor Courier\UpdateCheck";

            public static bool AutoMode
            {
                // Anything other than "0", including a missing value, means automatic mode is on.
                get { return GetRegistryValue(Registry.CurrentUser, COURIER_UPDATE_PATH, "AutoMode") != "0"; }
                set { SetRegistryValue(Registry.CurrentUser, COURIER_UPDATE_PATH, "AutoMode", value ? "1" : "0"); }
            }

            public static UpdatePeriod Period
            {
                // Only "7" means WEEK, and a missing or any other value reads as DAY. The setter
                // writes "7" or "1".
                get { return GetRegistryValue(Registry.CurrentUser, COURIER_UPDATE_PATH, "Period") == "7" ? UpdatePeriod.WEEK : UpdatePeriod.DAY; }
                set { SetRegistryValue(Registry.CurrentUser, COURIER_UPDATE_PATH, "Period", value == UpdatePeriod.WEEK ? "7" : "1"); }
            }
        }

        /// <summary>
        /// Registry access to QuavoTor shared file extensions.
        /// </summary>
        public static class DefaultExt
        {
            private const string COMMON_DEFAULTEXT_PATH = @"Software\QuaviNo\Common\DefaultExt";

            public static string ZipFiles
            {
                // Write-only. With filterZip false, zip and zipx pass, so ".zip" is stored as
                // "zip", while invalid input stores an empty string.
                set { QuavoTorRegistry.SetRegistryValue(Registry.CurrentUser, COMMON_DEFAULTEXT_PATH, "ZipFiles", QuavoTorRegistry.WriteExtension(value, false)); }
            }
        }

        /// <summary>
        /// Registry access to QuavoTor languages.
        /// </summary>
        public static class Language
        {
            public static CultureInfo InstalledUILanguage
            {
                get
                {
                    // The stored value is parsed as a decimal LCID. A null LANGUAGE_PATH, a
                    // missing value, a non-number or an LCID GetCultureInfo does not know each
                    // throws, and the catch turns all of these into null.
                    try { return CultureInfo.GetCultureInfo(int.Parse(GetRegistryValue(Registry.LocalMachine, QuavoTorRegistry.LANGUAGE_PATH, "InstalledUILangID"))); }
                    catch { }

                    return null;
                }
            }
        }
    }
}
