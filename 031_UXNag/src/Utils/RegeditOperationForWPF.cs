/*
 * Static helpers that read settings from the Windows registry and from an INI-style product info
 * file, and write a few update-check values back under the current user. GetRegistryValue is the
 * shared reader for one value under a hive and path. The language lookup chains the current-user
 * setting, the machine-wide setting and the thread culture, each checked against the installed
 * languages. UpdateSnoozeInfo combines the date with the use count summed by GetQuavoTorUseCount.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;


namespace UXNag.Utils
{
    public static class RegeditOperationForWPF
    {
        /// <summary>
        /// Fallback language ID, also treated as installed without a registry check.
        /// </summary>
        const int EnglishLangID = 1033;
        const string WzKey = @"Software\QuavoTor Computing\QuavoTor\QuavoTor";
        const string WzDisableHWAccelerationKey = @"DisableHWAcceleration";
        const string WzLangsRegistryKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\Langs";
        const string WzLangsValueKey = "InstalledUILangID";
        const string WzUpdateCheck = @"SOFTWARE\QuavoTor Computing\QuavoTor\UpdateCheck";
        const string WzLastUpdateResults = @"LastCheckResults";
        const string WzNoUpdateChecking = @"NoUpdateChecking";
        const string QUAVOTOR_INSTALL_REG_PATH = @"Software\Microsoft\Windows\CurrentVersion\App Paths\quavotor64.exe";
        const string WzLastUpdateResultsLazy = @"LastCheckResultsLazy";
        const string WzLastSnoozeInfo = @"LastSnoozeInfo";
        const string WzUseCount = @"UseCount";
        /// <summary>
        /// Snooze dates use this month/day/year pattern under the invariant culture, so the stored
        /// text does not depend on the user's locale.
        /// </summary>
        const string DateFormat = @"MM/dd/yyyy";

        static public string GetQuavoTorVersion()
        {
            // Reads the Version string from the product key under the local machine hive. It is
            // null when the key or value is missing or is not a string.
            return RegeditOperationForWPF.GetRegistryValue(RegistryHive.LocalMachine, RegistryView.Default, RegeditOperationForWPF.WzKey, "Version") as string;
        }

        static public void GetInfoFromWzProdInfo(out string ver, out string vid, out string xat)
        {
            // All three outputs start empty, so the fallbacks below see empty strings for anything
            // not read.
            ver = vid = xat = string.Empty;
            string swver = GetQuavoTorVersion();
            string path = string.Empty;
            try
            {
                path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"QuavoTor\WzProdInfo.dat");
                string[] verArray = swver.Split('.');
                // The section name is a fixed prefix followed by the first two version components,
                // e.g. version 20.5.1 gives the prefix plus 205. A null version, or one without a
                // dot, throws here and lands in the catch.
                string sectionName = "QuavoTor" + verArray[0] + verArray[1];
                StringBuilder getString = new StringBuilder(250);
                // Each key is read into a 250-character buffer with an empty default, so a missing
                // key yields an empty string and a longer value is cut short.
                NativeMethods.GetPrivateProfileString(sectionName, "SoftwareVersion", "", getString, 250, path);
                ver = getString.ToString();
                getString.Clear();
                NativeMethods.GetPrivateProfileString(sectionName, "VID", "", getString, 250, path);
                vid = getString.ToString();
                getString.Clear();
                NativeMethods.GetPrivateProfileString(sectionName, "XAT", "", getString, 250, path);
                xat = getString.ToString();
            }
            catch (Exception)
            {
                // Only ver is reset here. vid and xat keep whatever was read before the failure,
                // and the checks below fill any gaps.
                ver = string.Empty;
            }
            if (string.IsNullOrEmpty(ver))
            {
                // Example: an empty SoftwareVersion entry falls back to the registry version, and
                // empty VID or XAT entries become subs.
                ver = swver;
            }
            if (string.IsNullOrEmpty(vid))
            {
                vid = "subs";
            }
            if (string.IsNullOrEmpty(xat))
            {
                xat = "subs";
            }
        }

        static public bool GetDisableHWAccelerationValue()
        {
            // The current-user value wins whenever it exists, even if it is not 1. The
            // machine-wide value is consulted only when the user value is absent, and false
            // applies when neither exists.
            return TryGetDisableHWAccelerationValue(Registry.CurrentUser) ?? TryGetDisableHWAccelerationValue(Registry.LocalMachine) ?? false;
        }

        static private bool? TryGetDisableHWAccelerationValue(RegistryKey baseKey)
        {
            using (var parametersKey = baseKey.OpenSubKey(WzKey, false))
            {
                if (parametersKey != null)
                {
                    var value = parametersKey.GetValue(WzDisableHWAccelerationKey);
                    if (value != null)
                    {
                        // Only a string value of exactly 1 means true. A DWORD or any other value
                        // returns false, yet still stops the fallback because it is non-null.
                        return (value as string) == "1";
                    }
                }
            }
            return null;
        }


        private static object GetRegistryValue(RegistryHive hive, RegistryView view, string regPath,
                                               string valueName = null)
        {
            var rootKey = RegistryKey.OpenBaseKey(hive, view);
            if (rootKey != null)
            {
                var subkey = rootKey.OpenSubKey(regPath);
                if (subkey != null)
                {
                    // A null valueName becomes the empty name, which reads the key's default
                    // value. A missing subkey or value yields null.
                    return subkey.GetValue(valueName ?? "");
                }
            }
            return null;
        }

        /// <summary>
        ///   Fetches the default UI language
        /// </summary>
        static public int GetDefaultUILangId(RegistryHive inHive)
        {
            var langId = 0;
            var val = GetRegistryValue(inHive, RegistryView.Default, RegeditOperationForWPF.WzLangsRegistryKey, RegeditOperationForWPF.WzLangsValueKey) as string;
            if (!string.IsNullOrEmpty(val))
            {
                // A non-numeric or non-string value leaves langId at 0, which callers treat as no
                // setting.
                int.TryParse(val, out langId);
            }
            return langId;
        }

        static public bool IsInstalledLanguage(string languageId)
        {
            var isInstalled = false;
            // A language counts as installed when the machine-wide language key has a non-empty
            // string value named by its decimal ID, e.g. 1036.
            var val = RegeditOperationForWPF.GetRegistryValue(RegistryHive.LocalMachine, RegistryView.Default, RegeditOperationForWPF.WzLangsRegistryKey, languageId) as string;
            if (!string.IsNullOrEmpty(val))
            {
                isInstalled = true;
            }
            return isInstalled;
        }

        static public int GetQuavoTorInstalledUILangID()
        {
            int uiLanguageId = 0;
            // first check the HKCU
            uiLanguageId = RegeditOperationForWPF.GetDefaultUILangId(RegistryHive.CurrentUser);
            // A user choice that is not installed is discarded, so the machine-wide default gets a
            // turn.
            if (uiLanguageId != 0 && !IsInstalledLanguage(uiLanguageId.ToString()))
            {
                uiLanguageId = 0;
            }

            // if nothing in HKCU, check HKLM for a default UI language
            if (uiLanguageId == 0)
            {
                uiLanguageId = GetDefaultUILangId(RegistryHive.LocalMachine);
                if (uiLanguageId != 0 && !IsInstalledLanguage(uiLanguageId.ToString()))
                {
                    uiLanguageId = 0;
                }
            }

            //if still nothing, fall back to the current UI Language
            if (uiLanguageId == 0)
            {
                uiLanguageId = Thread.CurrentThread.CurrentUICulture.LCID;
                // The thread culture is accepted without a registry check only when it equals the
                // English ID. For example, culture 1031 without an installed 1031 entry falls
                // through to English.
                if (uiLanguageId != EnglishLangID && !IsInstalledLanguage(uiLanguageId.ToString()))
                {
                    uiLanguageId = 0;
                }
            }
            //english is always installed
            if (uiLanguageId == 0)
            {
                uiLanguageId = EnglishLangID;
            }
                //otherwise make sure it's valid by grabbing the CultureInfo for the LangID
            else
            {
                try
                {
                    // GetCultureInfo throws for an ID with no matching culture, which resets the
                    // result to English. The returned info itself is not used.
                    var info = CultureInfo.GetCultureInfo(uiLanguageId);
                }
                catch
                {
                    uiLanguageId = EnglishLangID;
                }
            }

            return uiLanguageId;
        }

        static public bool GetIsNoUpdateChecking()
        {
            string strVal = RegeditOperationForWPF.GetRegistryValue(RegistryHive.CurrentUser, RegistryView.Default, RegeditOperationForWPF.WzUpdateCheck, RegeditOperationForWPF.WzNoUpdateChecking) as string;
            // Returns true unless the value is exactly the string 0, so a missing key or value
            // also yields true.
            return strVal != "0";
        }

        static public string GetInstallFolder()
        {
            return GetRegistryValue(RegistryHive.LocalMachine, RegistryView.Default, QUAVOTOR_INSTALL_REG_PATH, "Path") as string;
        }

        static public void SetLazyUpdateResult(bool result)
        {
            using (var uidKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheck, true))
            {
                // OpenSubKey does not create the key, so nothing is written when the key is
                // missing.
                if (uidKey == null) return;
                uidKey.SetValue(WzLastUpdateResultsLazy, result ? "1" : "0");
            }
        }

        static public int GetQuavoTorUseCount()
        {
            int useCount = 0;
            using (var uidKey = Registry.CurrentUser.OpenSubKey(WzKey, false))
            {
                if (uidKey != null)
                {
                    string wzUseCount = uidKey.GetValue(WzUseCount) as string;
                    if (!string.IsNullOrEmpty(wzUseCount))
                    {
                        // Text up to the first semicolon is skipped, and each later entry adds the
                        // integer after its first colon. Example: x;a:3;b:4 sums to 7. Entries
                        // without a colon, or with a non-numeric count, are ignored.
                        int index = wzUseCount.IndexOf(';');
                        if (index != -1)
                        {
                            foreach (string info in wzUseCount.Substring(index + 1).Split(';'))
                            {
                                index = info.IndexOf(":");
                                int count;
                                if (index != -1 && int.TryParse(info.Substring(index + 1), out count))
                                {
                                    useCount += count;
                                }
                            }
                        }
                    }
                }
            }
            return useCount;
        }


        static public void UpdateSnoozeInfo()
        {
            // The value is the formatted date, a colon, then the current use count. Nothing is
            // written when the update-check key does not exist.
            string snoozeInfo = string.Format("{0}:{1}", DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture), GetQuavoTorUseCount());
            using (var uidKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheck, true))
            {
                if (uidKey == null) return;
                uidKey.SetValue(WzLastSnoozeInfo, snoozeInfo);
            }
        }

        public static string LangIDToShortName()
        {
            // Maps the thread's UI culture, not the installed-language lookup above, to a short
            // code. Three different IDs map to ES, and any unlisted ID gives EN.
            switch (Thread.CurrentThread.CurrentUICulture.LCID)
            {
                case 1031: return "DE";
                case 1033: return "EN";
                case 1034: return "ES";
                case 1036: return "FR";
                case 1040: return "IT";
                case 1041: return "JP";
                case 1043: return "NL";
                case 1046: return "BR";
                case 2058: return "ES";
                case 2052: return "CN";
                case 3082: return "ES";
                default: return "EN";
            }
        }
    }
}
