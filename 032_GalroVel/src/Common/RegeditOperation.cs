using System;
using System.Globalization;
using System.Security.Principal;
using Microsoft.Win32;

namespace GalroVel
{
    /// <summary>
    /// The main program's settings and policies in the registry, and the per-tool command lines
    /// the notification buttons run.
    /// </summary>
    public static class RegeditOperation
    {
        private const string QuavoTorKey = @"Software\QuavoTor Computing\QuavoTor";
        private const string BGToolsKey = QuavoTorKey + @"\BGTools";
        private const string PoliciesKey = QuavoTorKey + @"\Policies";
        private const string LangsKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\Langs";
        private const string ComServerValue = "ComServer";

        /// <summary>
        /// Stores the notification's commands (index = NotificationResult) under the tool's key.
        /// </summary>
        public static void SetBGTComServer(RegistryKey key, string[] commands)
        {
            if (key == null)
            {
                return;
            }
            key.SetValue(ComServerValue, commands ?? new string[0], RegistryValueKind.MultiString);
        }

        /// <summary>
        /// The commands stored by SetBGTComServer under the HKCU key path keyPath.
        /// </summary>
        public static string[] GetCommandLine(string keyPath)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                return new string[0];
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                return key?.GetValue(ComServerValue) as string[] ?? new string[0];
            }
        }

        public static bool GetNoPromptOnDelete()
        {
            return GetUserInt(BGToolsKey, "NoPromptOnDelete", 0) != 0;
        }

        public static void SetNoPromptOnDelete(bool noPrompt)
        {
            SetUserInt(BGToolsKey, "NoPromptOnDelete", noPrompt ? 1 : 0);
        }

        public static bool GetNoPromptOnWipe()
        {
            return GetUserInt(BGToolsKey, "NoPromptOnWipe", 0) != 0;
        }

        public static void SetNoPromptOnWipe(bool noPrompt)
        {
            SetUserInt(BGToolsKey, "NoPromptOnWipe", noPrompt ? 1 : 0);
        }

        /// <summary>
        /// The saved schedule-for-deletion choice of a tool (see Utils.SaveScheduleDeleteData);
        /// 30 days without wipe when none was saved.
        /// </summary>
        public static void GetScheduleDeleteData(string guid, out int expireDays, out bool wipe)
        {
            string keyPath = BGToolsKey + "\\{" + guid.Trim('{', '}') + "}";
            expireDays = GetUserInt(keyPath, "ScheduleDeleteDays", 30);
            wipe = GetUserInt(keyPath, "ScheduleDeleteWipe", 0) != 0;
        }

        public static bool IsShowScheduleFile()
        {
            return GetUserInt(BGToolsKey, "ShowScheduleFile", 0) != 0;
        }

        /// <summary>
        /// An enterprise installation is marked by the Enterprise policy value (HKLM, or HKCU).
        /// </summary>
        public static bool IsEnterprise()
        {
            return GetPolicy("Enterprise") is int value && value != 0;
        }

        /// <summary>
        /// Comma-separated encryption methods the administrator disabled (ZIP20, AES128, AES256).
        /// </summary>
        public static string GetRestrictedEncryptionMethods()
        {
            return GetPolicy("RestrictedEncryptionMethods") as string ?? string.Empty;
        }

        /// <summary>
        /// Comma-separated cloud services the administrator disabled, or "ALL".
        /// </summary>
        public static string GetDisableCloudServices()
        {
            return GetPolicy("DisableCloudServices") as string ?? string.Empty;
        }

        /// <summary>
        /// A standard account: one that is not in the Administrators role.
        /// </summary>
        public static bool IsStdAccount()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return !principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// The UI language the main program was installed with; the current UI culture when none
        /// is recorded.
        /// </summary>
        public static int GetQuavoTorInstalledUILangID()
        {
            object value = null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LangsKey))
            {
                value = key?.GetValue("InstalledUILangID");
            }
            int langId;
            if (value is int i)
            {
                return i;
            }
            if (value is string s && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out langId))
            {
                return langId;
            }
            return CultureInfo.CurrentUICulture.LCID;
        }

        private static object GetPolicy(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PoliciesKey))
            {
                object value = key?.GetValue(name);
                if (value != null)
                {
                    return value;
                }
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PoliciesKey))
            {
                return key?.GetValue(name);
            }
        }

        private static int GetUserInt(string keyPath, string name, int defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                return key?.GetValue(name) is int value ? value : defaultValue;
            }
        }

        private static void SetUserInt(string keyPath, string name, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key?.SetValue(name, value, RegistryValueKind.DWord);
            }
        }
    }
}
