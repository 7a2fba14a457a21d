/*
 * Wraps a native shared-services library that ships as separate 32-bit and 64-bit DLLs. On every
 * call it picks the matching entry point from the process's pointer size. A static flag guards
 * native initialization. The event-logging, tool-info and silent licence-check wrappers call
 * NecessaryInit first, while the FIPS query calls straight through. AllEncryptionMethodsDisabled
 * does not use the native library; it decides from a comma-separated registry value whether all
 * three listed encryption methods are restricted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GalroVel.WzUtils;

namespace GalroVel.WzUtils
{
    public static class QuavotorMethods
    {
        private static bool initializedWzSharedServices = false;

        #region DLL Imports
        #region WzSharedServices32.dll
        /// <summary>
        /// Both DLLs export the same entry-point names, and the 32 and 64 suffixes exist only on
        /// the managed side. CharSet.Unicode passes strings as UTF-16, ExactSpelling stops the
        /// marshaller from trying A or W suffixed names, and bool results are marshalled as a
        /// 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("WzSharedServices32.dll", EntryPoint = "LogAppletFeatureEvent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool LogAppletFeatureEvent32(string eventName, string eventProperties);

        [DllImport("WzSharedServices32.dll", EntryPoint = "GetBGToolInfo", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool GetBGToolInfo32(string guid, ref int freq);

        [DllImport("WzSharedServices32.dll", EntryPoint = "NecessaryInit", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool NecessaryInit32();

        [DllImport("WzSharedServices32.dll", EntryPoint = "NecessaryUnInit", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern void NecessaryUnInit32();

        [DllImport("WzSharedServices32.dll", EntryPoint = "IsFIPSComplianceRequired", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool IsFIPSComplianceRequired32();

        [DllImport("WzSharedServices32.dll", EntryPoint = "CheckLicenseSilent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool CheckLicenseSilent32(IntPtr hwnd);
        #endregion

        #region WzSharedServices64.dll
        [DllImport("WzSharedServices64.dll", EntryPoint = "LogAppletFeatureEvent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool LogAppletFeatureEvent64(string eventName, string eventProperties);

        [DllImport("WzSharedServices64.dll", EntryPoint = "GetBGToolInfo", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool GetBGToolInfo64(string guid, ref int freq);

        [DllImport("WzSharedServices64.dll", EntryPoint = "NecessaryInit", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool NecessaryInit64();

        [DllImport("WzSharedServices64.dll", EntryPoint = "NecessaryUnInit", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern void NecessaryUnInit64();

        [DllImport("WzSharedServices64.dll", EntryPoint = "IsFIPSComplianceRequired", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool IsFIPSComplianceRequired64();

        [DllImport("WzSharedServices64.dll", EntryPoint = "CheckLicenseSilent", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern bool CheckLicenseSilent64(IntPtr hwnd);
        #endregion
        #endregion

        internal static bool Is32Bit()
        {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so this follows the
            // running process rather than the operating system, and only the matching DLL is ever
            // called.
            return IntPtr.Size == 4;
        }

        public static bool LogAppletFeatureEvent(String eventName, String eventProperties)
        {
            // Initialization is requested before each use; after the first time NecessaryInit
            // returns at once.
            NecessaryInit();
            if (Is32Bit())
            {
                return LogAppletFeatureEvent32(eventName, eventProperties);
            }
            else
            {
                return LogAppletFeatureEvent64(eventName, eventProperties);
            }
        }

        public static bool GetBGToolInfo(String guid, ref int freq)
        {
            // freq is passed by reference so the native call can write a value back into the
            // caller's variable.
            NecessaryInit();
            if (Is32Bit())
            {
                return GetBGToolInfo32(guid, ref freq);
            }
            else
            {
                return GetBGToolInfo64(guid, ref freq);
            }
        }

        public static bool NecessaryInit()
        {
            if (initializedWzSharedServices) return true;

            // The flag is set before the native call, so later calls return true without calling
            // it again, whatever the first call returned.
            initializedWzSharedServices = true;

            if (Is32Bit())
            {
                return NecessaryInit32();
            }
            else
            {
                return NecessaryInit64();
            }
        }

        public static void NecessaryUnInit()
        {
            // Does nothing unless NecessaryInit has run at least once in this process.
            if (initializedWzSharedServices == false)
                return;

            if (Is32Bit())
            {
                NecessaryUnInit32();
            }
            else
            {
                NecessaryUnInit64();
            }
        }

        public static bool IsFIPSComplianceRequired()
        {
            // Unlike the other wrappers, this one does not call NecessaryInit before the native
            // query.
            if (Is32Bit())
            {
                return IsFIPSComplianceRequired32();
            }
            else
            {
                return IsFIPSComplianceRequired64();
            }
        }

        public static bool CheckLicenseSilent()
        {
            NecessaryInit();
            if (Is32Bit())
            {
                // IntPtr.Zero passes no window handle to the native check.
                return CheckLicenseSilent32(IntPtr.Zero);
            }
            else
            {
                return CheckLicenseSilent64(IntPtr.Zero);
            }
        }

        public static bool AllEncryptionMethodsDisabled()
        {
            string restrictedMethods = RegeditOperation.GetRestrictedEncryptionMethods();

            // A null or empty registry value means nothing is restricted, so the result is false.
            if (string.IsNullOrEmpty(restrictedMethods))
                return false;

            // Each of the three names starts unseen and is marked true once it appears in the
            // list.
            var requiredMethods = new Dictionary<string, bool>
            {
                { "ZIP20", false },
                { "AES128", false },
                { "AES256", false }
            };

            // Upper-casing first makes matching ignore case, and each item is trimmed of
            // surrounding spaces. For "aes128, Zip20 ,AES256,DES" the items become AES128, ZIP20,
            // AES256 and DES, and DES is ignored because it is not a key.
            foreach (var method in restrictedMethods.ToUpper().Split(','))
            {
                var trimmedMethod = method.Trim();
                if (requiredMethods.ContainsKey(trimmedMethod))
                    requiredMethods[trimmedMethod] = true;
            }

            // True only when all three are marked. The example above gives 3 of 3 and returns
            // true, while "AES256,AES256" marks one key twice and gives 1 of 3, so it returns
            // false.
            return requiredMethods.Count(x => x.Value) == requiredMethods.Keys.Count;
        }
    }
}
