/*
 * Reads installation details from the local registry: whether the installed major version is below
 * 21, and which account type code is recorded. The type lookup tries the current user's hive
 * first, then the machine hive, and maps a four-character code to PRO, STD or EVAL. Anything
 * missing or unrecognised counts as EVAL, so only a decoded STD makes IsEvalOrProAccount return
 * false.
 */
using Microsoft.Win32;
using System;


namespace IMClient
{
    class Misc
    {
        public static bool VersionV210Lower()
        {
            bool result = true;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\QuavoTor Computing\QuavoTor\QuavoTor", false))
            {
                if (key != null)
                {
                    var versionList = (key.GetValue("Version") as string).Split('.');
                    // Only a three-part version whose major part is at least 21 clears the
                    // default; a missing key leaves true.
                    if (versionList.Length == 3 && int.Parse(versionList[0]) >= 21)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        public static bool IsEvalOrProAccount()
        {
            return GetRegistryType() != "STD";
        }

        private static string GetRegistryType()
        {
            var retVal = TryGetRegistryType(Registry.CurrentUser);
            // Null means the key or value is absent in that hive. A present but invalid value has
            // already become EVAL, so in that case the machine hive is not read.
            if (retVal == null)
            {
                retVal = TryGetRegistryType(Registry.LocalMachine);
                if (retVal == null)
                {
                    return "EVAL";
                }
            }
            return retVal;
        }

        private static string TryGetRegistryType(RegistryKey baseKey)
        {
            using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\QuavoTor Computing\QuavoTor\WinIni", false))
            {
                if (key != null)
                {
                    var value = key.GetValue("UZQF");
                    if (value != null)
                    {
                        return ValidateRegType(value as string);
                    }
                }
                return null;
            }
        }

        private static string ValidateRegType(string typeCode)
        {
            var type = "N";
            if (typeCode != null && typeCode.Length == 4)
            {
                // The last three characters are parsed as a number, and its low byte is taken as a
                // character. For example, "x080" gives 80, which is 'P', so PRO, and "x083" gives
                // 'S', so STD.
                type = Convert.ToChar(Convert.ToInt32(typeCode.Substring(1)) & 0xFF).ToString().ToUpper();
            }

            if (type == "P")
            {
                return "PRO";
            }
            if (type == "S")
            {
                return "STD";
            }
            return "EVAL";
        }
    }
}
