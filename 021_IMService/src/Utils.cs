using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;

namespace IMService
{
    public static class Utils
    {
        /// <summary>
        /// The installed .NET Framework 4 version, from the "Release" number setup writes (e.g.
        /// 4.6 from 393295). Without it the runtime version tells: CLR 4.0.30319.42000 and later
        /// is 4.6 or newer, an older CLR 4 is 4.5 at most.
        /// </summary>
        public static double GetNetVersion()
        {
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                object release = key?.GetValue("Release");
                if (release is int)
                {
                    int r = (int)release;
                    if (r >= 528040) return 4.8;
                    if (r >= 461808) return 4.72;
                    if (r >= 461308) return 4.71;
                    if (r >= 460798) return 4.7;
                    if (r >= 394802) return 4.62;
                    if (r >= 394254) return 4.61;
                    if (r >= 393295) return 4.6;
                    if (r >= 379893) return 4.52;
                    if (r >= 378675) return 4.51;
                    return 4.5;
                }
            }
            var clr = Environment.Version;
            if (clr.Major < 4) return clr.Major + clr.Minor / 10.0;
            return clr.Revision >= 42000 ? 4.6 : 4.5;
        }

        /// <summary>
        /// True when the TLS update for older frameworks is in place: strong cryptography (TLS 1.1
        /// and 1.2 by default) is turned on for the framework 4 runtime.
        /// </summary>
        public static bool GetUpdatePackage()
        {
            foreach (var view in new[] { RegistryView.Registry32, RegistryView.Registry64 })
            {
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework\v4.0.30319"))
                {
                    if (key != null && key.GetValue("SchUseStrongCrypto") is int && (int)key.GetValue("SchUseStrongCrypto") == 1)
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Turns string lists into one string and back. Items are joined with '|'; a '|' or '\' inside
    /// an item is escaped with '\'. The options string is such a list of entries, each entry the
    /// list "authId|contact|contact...", so options move between profiles by account id.
    /// </summary>
    public static class UtilsFormatter
    {
        const char Separator = '|';
        const char Escape = '\\';

        public static string SerializeDataString(string[] data)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0) builder.Append(Separator);
                foreach (char c in data[i] ?? string.Empty)
                {
                    if (c == Separator || c == Escape) builder.Append(Escape);
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// An empty string gives no items; a trailing lone '\' throws FormatException.
        /// </summary>
        public static string[] DeserializeDataString(string data)
        {
            var items = new List<string>();
            if (string.IsNullOrEmpty(data)) return items.ToArray();
            var current = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                char c = data[i];
                if (c == Escape)
                {
                    if (++i == data.Length) throw new FormatException();
                    current.Append(data[i]);
                }
                else if (c == Separator)
                {
                    items.Add(current.ToString());
                    current.Length = 0;
                }
                else
                {
                    current.Append(c);
                }
            }
            items.Add(current.ToString());
            return items.ToArray();
        }

        /// <summary>
        /// One entry per signed-in account: its id, then the contacts selected for its profile.
        /// </summary>
        public static string SerializeData(Dictionary<string, string> authIdProfiles, Func<string, string[]> getSelectedContacts)
        {
            var entries = new List<string>();
            foreach (var pair in authIdProfiles)
            {
                var entry = new List<string> { pair.Key };
                entry.AddRange(getSelectedContacts(pair.Value));
                entries.Add(SerializeDataString(entry.ToArray()));
            }
            return SerializeDataString(entries.ToArray());
        }

        /// <summary>
        /// Sets the contacts of each entry whose account id is signed in here; entries of other
        /// accounts are skipped. False, with nothing set, when the string is not in this form.
        /// </summary>
        public static bool DeserializeData(string data, Dictionary<string, string> authIdProfiles, Action<string, string[]> setSelectedContacts)
        {
            if (data == null) return false;
            var parsed = new List<string[]>();
            try
            {
                foreach (var entry in DeserializeDataString(data))
                {
                    var items = DeserializeDataString(entry);
                    if (items.Length == 0 || items[0].Length == 0) return false;
                    parsed.Add(items);
                }
            }
            catch (FormatException)
            {
                return false;
            }
            foreach (var items in parsed)
            {
                string profile;
                if (authIdProfiles.TryGetValue(items[0], out profile))
                {
                    var contacts = new string[items.Length - 1];
                    Array.Copy(items, 1, contacts, 0, contacts.Length);
                    setSelectedContacts(profile, contacts);
                }
            }
            return true;
        }
    }
}
