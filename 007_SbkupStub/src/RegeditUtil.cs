/*
 * Reads and writes the registry values the stub relies on: product version, bitness, UI language,
 * install path, update policy and per-component last-check dates. Most HKLM reads go through
 * NativeMethods helpers that choose the 64- or 32-bit view from the ExeBits value, which
 * IsQuavoTor64Exe reads afresh on every call. Update scheduling lives under an HKCU DIPUS key tree
 * that CreateDIPUSKeyTree must build before CheckUpdate and ResetUpdate can open it. The
 * executable path is read with raw advapi32 calls so a specific WOW64 view can be combined with
 * the requested access.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SbkupStub
{
    public static class RegeditUtil
    {
        public enum RegistryRights
        {
            ReadKey = 131097, //STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY
            WriteKey = 131078, //STANDARD_RIGHTS_WRITE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY
        }

        /// <summary>
        /// Flags combined with the access rights in samDesired to choose the 64- or 32-bit registry
        /// view.
        /// </summary>
        public enum RegWow64Options
        {
            None = 0x0000,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200,
        }

        /// <summary>
        /// Raw calls used only by GetQuavoTorExecutePath; a return value of zero means success.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegOpenKeyEx(RegistryHive hKey, string lpSubKey, UInt32 ulOptions, int samDesired, out IntPtr phkResult);

        [DllImport("Advapi32.dll")]
        internal static extern Int32 RegCloseKey(IntPtr hKey);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern Int32 RegQueryValueEx(IntPtr hKey, string lpValueName, Int32 lpReserved, ref UInt32 lpType, StringBuilder lpData, ref UInt32 lpcbData);
        
        private const string WzKey = "SOFTWARE\\QuavoTor Computing\\QuavoTor\\QuavoTor";
        private const string WzPoliciesKey = @"Software\QuavoTor Computing\QuavoTor\Policies";
        private const string ExeBitsValueKey = "ExeBits";
        private const string QuavoTorLangsRegistryKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\Langs";
        private const int EnglishLangID = 1033;
        private const string QuavoTorLangsValueKey = "InstalledUILangID";
        private const string ElvinixKey = "SOFTWARE\\QuavoTor Computing";
        /// <summary>
        /// Formatted with the app name and then the component name, giving DIPUS\app\component
        /// under the vendor key in HKCU.
        /// </summary>
        private const string WzUpdateKey = "SOFTWARE\\QuavoTor Computing\\DIPUS\\{0}\\{1}";
        /// <summary>
        /// App Paths key; the executable name is appended, and the key's default value holds the
        /// full path of the executable.
        /// </summary>
        private const string QUAVOTOR_INSTALL_REG_PATH = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";
        private const string WzUpdateCheckKey = "SOFTWARE\\QuavoTor Computing\\QuavoTor\\UpdateCheck";
        private const string WzNeedUpdateValueKey = "LastCheckResults";
        private const string WzDisableDIPUSKey = "DisableDIPUS";


        /// <summary>
        /// Read from whichever registry view matches the installed executable's bitness.
        /// </summary>
        public static string GetVersion()
        {
            string version = string.Empty;
            if (IsQuavoTor64Exe())
            {
                version = NativeMethods.GetRegKey64(NativeMethods.HKEY_LOCAL_MACHINE, WzKey, "Version");
            }
            else
            {
                version = NativeMethods.GetRegKey32(NativeMethods.HKEY_LOCAL_MACHINE, WzKey, "Version");
            }
            return version;
        }
        public static int GetMajorVersion(string version)
        {
            return GetSeparateVersion(0, version);
        }
        public static int GetMinorVersion(string version)
        {
            return GetSeparateVersion(1, version);
        }
        public static int GetBuildNumber(string version)
        {
            return GetSeparateVersion(2, version);
        }

        /// <summary>
        /// Returns the pos-th dot-separated number, or 0 when version is null or empty, has too few
        /// parts, or that part is not an integer; for example pos 1 of "5.2.100" gives 2, pos 3
        /// gives 0, and pos 0 of "x.1" gives 0.
        /// </summary>
        public static int GetSeparateVersion(int pos, string version)
        {
            if (!string.IsNullOrEmpty(version))
            {
                string[] numbers = version.Split('.');
                if (numbers.Length < pos + 1)
                {
                    return 0;
                }
                int versionNumber = 0;
                if (int.TryParse(numbers[pos], out versionNumber))
                {
                    return versionNumber;
                }
            }

            return 0;
        }

        /// <summary>
        /// Fallback chain: HKCU InstalledUILangID, then HKLM, then the thread's UI culture, then
        /// EnglishLangID; every registry candidate must be listed as installed. A non-zero result
        /// is also validated by building its CultureInfo, and a failure there falls back to
        /// EnglishLangID.
        /// </summary>
        public static int GetQuavoTorInstalledUILangID()
        {
            int lcid = 0;

            lcid = GetDefaultUILangId(NativeMethods.HKEY_CURRENT_USER);
            if (lcid != 0 && !IsInstalledLanguage(lcid.ToString()))
            {
                lcid = 0;
            }

            if (lcid == 0)
            {
                lcid = GetDefaultUILangId(NativeMethods.HKEY_LOCAL_MACHINE);
                if (lcid != 0 && !IsInstalledLanguage(lcid.ToString()))
                {
                    lcid = 0;
                }
            }

            if (lcid == 0)
            {
                lcid = Thread.CurrentThread.CurrentUICulture.LCID;
                // The thread culture is accepted even if unlisted when it equals EnglishLangID.
                if (lcid != EnglishLangID && !IsInstalledLanguage(lcid.ToString()))
                {
                    lcid = 0;
                }
            }

            if (lcid == 0)
            {
                lcid = EnglishLangID;
            }
            else
            {
                try
                {
                    // Built only to validate lcid; an id the runtime does not know throws and is
                    // replaced.
                    CultureInfo cultureInfo = CultureInfo.GetCultureInfo(lcid);
                }
                catch
                {
                    lcid = EnglishLangID;
                }
            }

            return lcid;
        }

        /// <summary>
        /// Same HKCU-then-HKLM check as GetQuavoTorInstalledUILangID without the culture fallbacks;
        /// true only when the registry names an installed language.
        /// </summary>
        public static bool HasDefaultUILangId()
        {
            int lcid = GetDefaultUILangId(NativeMethods.HKEY_CURRENT_USER);
            if (lcid != 0 && !IsInstalledLanguage(lcid.ToString()))
            {
                lcid = 0;
            }

            if (lcid == 0)
            {
                lcid = GetDefaultUILangId(NativeMethods.HKEY_LOCAL_MACHINE);
                if (lcid != 0 && !IsInstalledLanguage(lcid.ToString()))
                {
                    lcid = 0;
                }
            }

            return (lcid != 0);
        }

        /// <summary>
        /// Returns 0 when the value is missing, empty or not an integer, since TryParse leaves lcid
        /// at 0 on failure.
        /// </summary>
        public static int GetDefaultUILangId(UIntPtr inHive)
        {
            int lcid = 0;

            string langId = string.Empty;

            if (IsQuavoTor64Exe())
            {
                langId = NativeMethods.GetRegKey64(inHive, QuavoTorLangsRegistryKey, QuavoTorLangsValueKey);
            }
            else
            {
                langId = NativeMethods.GetRegKey32(inHive, QuavoTorLangsRegistryKey, QuavoTorLangsValueKey);
            }

            if (!string.IsNullOrEmpty(langId))
            {
                int.TryParse(langId, out lcid);
            }

            return lcid;
        }

        /// <summary>
        /// A language counts as installed when the Langs key has a non-empty value named with the
        /// LCID as a decimal string, such as "1033".
        /// </summary>
        public static bool IsInstalledLanguage(string languageId)
        {
            bool bInstalled = false;

            string langInfo = string.Empty;

            if (IsQuavoTor64Exe())
            {
                langInfo = NativeMethods.GetRegKey64(NativeMethods.HKEY_LOCAL_MACHINE, QuavoTorLangsRegistryKey, languageId);
            }
            else
            {
                langInfo = NativeMethods.GetRegKey32(NativeMethods.HKEY_LOCAL_MACHINE, QuavoTorLangsRegistryKey, languageId);
            }

            if (!string.IsNullOrEmpty(langInfo))
                bInstalled = true;

            return bInstalled;
        }

        /// <summary>
        /// The 64-bit view is checked first, then the 32-bit view; only the exact string "64"
        /// yields true, so a missing value means 32-bit.
        /// </summary>
        public static bool IsQuavoTor64Exe()
        {
            bool bQuavoTor64Exe = false;

            string exeBits = string.Empty;
            if (string.IsNullOrEmpty(exeBits))
            {
                exeBits = NativeMethods.GetRegKey64(NativeMethods.HKEY_LOCAL_MACHINE, WzKey, ExeBitsValueKey);
                if (string.IsNullOrEmpty(exeBits))
                {
                    exeBits = NativeMethods.GetRegKey32(NativeMethods.HKEY_LOCAL_MACHINE, WzKey, ExeBitsValueKey);
                }
            }

            if (exeBits == "64")
            {
                bQuavoTor64Exe = true;
            }

            return bQuavoTor64Exe;
        }

        /// <summary>
        /// True when this process has 8-byte pointers, that is, when it runs as a 64-bit process.
        /// </summary>
        public static bool IsOS64()
        {
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// Builds the key tree first, then returns true when LastUpdateCheck is missing (read back
        /// as the default sentinel) or when its MM/dd/yyyy date plus frequency days is earlier than
        /// now. For example, a stored date D with frequency 7 is due once D plus 7 days has passed.
        /// Returns false if the key cannot be opened.
        /// </summary>
        public static bool CheckUpdate(int frequency)
        {
            CreateDIPUSKeyTree();
            using (RegistryKey rs = Registry.CurrentUser.OpenSubKey(string.Format(WzUpdateKey, CommonUtil.GetAppName(), CommonUtil.GetComponentName()), true))
            {
                if (rs != null)
                {
                    string originalValue = "1/1/1970";
                    string strValue = rs.GetValue("LastUpdateCheck", originalValue) as string;
                    if (strValue == originalValue)
                    {
                        return true;
                    }
                    if (DateTime.ParseExact(strValue, "MM/dd/yyyy", CultureInfo.InvariantCulture).AddDays(frequency) < DateTime.Now)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stamps today's date in the invariant MM/dd/yyyy format that CheckUpdate parses; does
        /// nothing if the key tree was never created.
        /// </summary>
        public static void ResetUpdate()
        {
            using (RegistryKey rs = Registry.CurrentUser.OpenSubKey(string.Format(WzUpdateKey, CommonUtil.GetAppName(), CommonUtil.GetComponentName()), true))
            {
                if (rs != null)
                {
                    rs.SetValue("LastUpdateCheck", DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
                }
            }
        }

        public static string GetWzAddonsManagerPath()
        {
            string ext = QuavoTorExtBits();
            // Picks the 64- or 32-bit WzAddonsManager executable that sits next to the registered
            // product executable.
            string path = Path.Combine(Path.GetDirectoryName(GetQuavoTorExecutePath()), ext == "64" ? "WzAddonsManager64.exe" : "WzAddonsManager32.exe");
            return path;
        }

        public static string GetQuavoTorExecutePath()
        {
            string ext = QuavoTorExtBits();
            // Reads the App Paths entry that matches the executable's bitness, opened with read
            // rights in the matching WOW64 view.
            return GetQuavoTorExecutePath(QUAVOTOR_INSTALL_REG_PATH + (ext == "64" ? "quavotor64.exe" : "quavotor32.exe"), (int)RegistryRights.ReadKey | (int)(ext == "64" ? RegWow64Options.KEY_WOW64_64KEY : RegWow64Options.KEY_WOW64_32KEY));
        }

        public static string GetInstallFolder()
        {
            return Path.GetDirectoryName(GetQuavoTorExecutePath());
        }

        public static string QuavoTorExtBits()
        {
            return IsQuavoTor64Exe() ? "64" : "32";
        }

        /// <summary>
        /// Queries the key's default value (null name) into a 260-character buffer; sizeData is in
        /// bytes, and 520 bytes hold 260 UTF-16 characters. Returns null when the key cannot be
        /// opened.
        /// </summary>
        private static string GetQuavoTorExecutePath(string quavoTorInstallKey, int samDesired)
        {
            IntPtr hKey;
            try
            {
                if (RegOpenKeyEx(RegistryHive.LocalMachine, quavoTorInstallKey, 0, samDesired, out hKey) == 0)
                {
                    uint sizeData = 520;
                    uint type = 0;

                    StringBuilder quavoTorPath = new StringBuilder(260);
                    RegQueryValueEx(hKey, null, 0, ref type, quavoTorPath, ref sizeData);

                    RegCloseKey(hKey);

                    return quavoTorPath.ToString();
                }
            }
            catch (DllNotFoundException)
            {
                // No advapi32 (Mono): the same default value from the managed registry, which Mono keeps in files.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(quavoTorInstallKey))
                    return key?.GetValue(null) as string;
            }

            return null;
        }

        public static string GetOSBits()
        {
            return IntPtr.Size == 4 ? "32" : "64";
        }

        /// <summary>
        /// Creates DIPUS, the app key and the component key beneath the existing HKCU vendor key;
        /// CreateSubKey also opens keys that already exist. If the vendor key is absent, nothing is
        /// created.
        /// </summary>
        public static void CreateDIPUSKeyTree()
        {
            using (RegistryKey rsVendor = Registry.CurrentUser.OpenSubKey(ElvinixKey, true))
            {
                if (rsVendor != null)
                {
                    using (RegistryKey rsDipus = rsVendor.CreateSubKey("DIPUS"))
                    {
                        if (rsDipus != null)
                        {
                            using (RegistryKey rsQuavoTor = rsDipus.CreateSubKey(CommonUtil.GetAppName()))
                            {
                                if (rsQuavoTor != null)
                                {
                                    rsQuavoTor.CreateSubKey(CommonUtil.GetComponentName()).Close();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes "1" or "0"; does nothing when the UpdateCheck key does not exist.
        /// </summary>
        public static void SetLastCheckResult(bool result)
        {
            using (RegistryKey rs = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, true))
            {
                if (rs != null)
                {
                    rs.SetValue(WzNeedUpdateValueKey, result ? "1" : "0");
                }
            }
        }
        /// <summary>
        /// Only the string "2" in DisableDIPUS disables updates; any other value, a non-string
        /// value, or a missing key leaves them enabled. A 32-bit product under a 64-bit process
        /// reads the 32-bit view explicitly; otherwise this process's default view is used.
        /// </summary>
        public static bool IsDIPUSUpdateEnabled()
        {
            bool isEnabled = true;
            String value = string.Empty;
            if (IsOS64() && !IsQuavoTor64Exe())
            {
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey rs = localKey.OpenSubKey(WzPoliciesKey, false))
                    {
                        if (rs != null)
                        {
                            value = rs.GetValue(WzDisableDIPUSKey) as String;
                            isEnabled = value != "2";
                        }
                    }
                }
                if (string.IsNullOrEmpty(value))
                {
                    return true;
                }
                return isEnabled;
            }
            else
            {
                if (string.IsNullOrEmpty(value))
                {
                    using (RegistryKey rs = Registry.LocalMachine.OpenSubKey(WzPoliciesKey, false))
                    {
                        if (rs != null)
                        {
                            value = rs.GetValue(WzDisableDIPUSKey) as String;
                            isEnabled = value != "2";
                        }
                    }
                }
                else
                {
                    isEnabled = true;
                }
                return isEnabled;
            }
        }
    }
}
