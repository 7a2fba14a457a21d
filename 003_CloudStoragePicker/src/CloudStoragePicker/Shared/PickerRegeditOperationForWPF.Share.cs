using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// The share pages' settings: the services last shared to, and the providers an
    /// administrator turned off.
    /// </summary>
    public static partial class PickerRegeditOperationForWPF
    {
        /// <summary>
        /// The providers turned off by policy: HKLM, then HKCU, ...\Policies\NotificationProviders,
        /// one DWORD per provider name, non-zero = off.
        /// </summary>
        internal const string DisabledProvidersKey = @"Software\QuavoTor Computing\QuavoTor\Policies\NotificationProviders";

        /// <summary>
        /// The services last shared to, kept under the given value name ('|'-separated names);
        /// empty when none was kept. Kept where PickerRegeditOperation keeps them.
        /// </summary>
        public static string GetWpfDefaultShareService(string name)
        {
            return PickerRegeditOperation.GetWpfDefaultShareService(name);
        }

        public static void SetWpfDefaultShareService(string name, string services)
        {
            PickerRegeditOperation.SetWpfDefaultShareService(name, services);
        }

        public static bool IsNotificationProviderDisable(string providerName)
        {
            foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (var key = root.OpenSubKey(DisabledProvidersKey))
                {
                    var value = key == null ? null : key.GetValue(providerName);
                    if (value is int)
                        return (int)value != 0;
                }
            }
            return false;
        }
    }
}
