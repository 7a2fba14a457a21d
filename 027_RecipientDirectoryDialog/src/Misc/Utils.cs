using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace RecipientDirectoryDialog
{
    public static class Utils
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s;,<>""]+@[^@\s;,<>""]+\.[^@\s;,<>""\.]+$");

        public static bool ValidateEmailAddress(string address)
        {
            return !string.IsNullOrEmpty(address) && EmailRegex.IsMatch(address.Trim());
        }
    }
}

namespace RecipientDirectoryDialog.Misc
{
    public static class RegeditOperation
    {
        private const string WzPoliciesKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\Policies";
        private const string DisablePersonalContactValue = "DisablePersonalContacts";

        /// <summary>
        /// The policy value is read from HKLM first, then HKCU; a non-zero DWORD disables personal contacts.
        /// </summary>
        public static bool IsPersonalContactDisabled()
        {
            foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey key = hive.OpenSubKey(WzPoliciesKey))
                {
                    object value = key?.GetValue(DisablePersonalContactValue);
                    if (value is int)
                        return (int)value != 0;
                }
            }
            return false;
        }
    }
}
