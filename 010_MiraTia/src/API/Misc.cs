/*
 * Exposes native helper functions to managed code as static methods, each choosing per call
 * between a 32-bit and a 64-bit native entry point. Most decide through NativeMethods.Is32Bit,
 * while several logging and message calls test IntPtr.Size == 4 directly. The nag-dialog wrappers
 * run inside a UILanguage scope. The password and public-key wrappers turn StringBuilder buffers
 * into strings only on success. OpenKBPage combines the language code, the process bitness and the
 * operating-system bitness into a query string that it opens through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Text;
using MiraTia;
using MiraTia.API;
using MiraTia.Utils;

namespace MiraTia.API
{
    public class Misc
    {
        public static bool IsEvalExpired()
        {
            return NativeMethods.Is32Bit() ? NativeMethods.IsEvalExpired32() : NativeMethods.IsEvalExpired64();
        }

        /// <summary>
        /// The UILanguage object is disposed when the using block ends, after the native dialog has
        /// returned, so its scope covers exactly the native call.
        /// </summary>
        public static bool Nag(IntPtr windowHandle)
        {
            using (new UILanguage())
            {
                return NativeMethods.Is32Bit()
                            ? NativeMethods.Nag32(windowHandle)
                            : NativeMethods.Nag64(windowHandle);
            }
        }

        public static bool NagWithContinue(IntPtr windowHandle)
        {
            using (new UILanguage())
            {
                return NativeMethods.Is32Bit()
                            ? NativeMethods.NagWithContinue32(windowHandle)
                            : NativeMethods.NagWithContinue64(windowHandle);
            }
        }

        public static bool NagNoEvalDialog(IntPtr windowHandle)
        {
            using (new UILanguage())
            {
                return NativeMethods.Is32Bit()
                           ? NativeMethods.NagNoEvalDialog32(windowHandle)
                           : NativeMethods.NagNoEvalDialog64(windowHandle);
            }
        }

        public static Encryption AllowedEncryptMethods()
        {
            return NativeMethods.Is32Bit() ? NativeMethods.AllowedEncryptMethods32() : NativeMethods.AllowedEncryptMethods64();
        }

        public static void SetNoEncryption(bool value)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.SetNoEncryption32(value);
            else
                NativeMethods.SetNoEncryption64(value);
        }

        public static void SetAlwaysEncrypt(bool value)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.SetAlwaysEncrypt32(value);
            else
                NativeMethods.SetAlwaysEncrypt64(value);
        }

        public static ValidateFileResult ValidateFilespec(string filespec, ValidateFileFlag flags)
        {
            return NativeMethods.Is32Bit()
                        ? NativeMethods.ValidateFilespec32(filespec, flags)
                        : NativeMethods.ValidateFilespec64(filespec, flags);
        }

        /// <summary>
        /// Private buffer-based form; the public overloads below allocate the buffer and convert
        /// it.
        /// </summary>
        private static Boolean PasswordDlg(IntPtr windowHandle, ref Encryption method, StringBuilder password, Int32 size)
        {
            return NativeMethods.Is32Bit()
                         ? NativeMethods.PasswordDlg32(windowHandle, ref method, password, size)
                         : NativeMethods.PasswordDlg64(windowHandle, ref method, password, size);
        }

        private static Boolean PasswordDlgNoMethod(IntPtr windowHandle, ref Encryption method, StringBuilder password, Int32 size)
        {
            return NativeMethods.Is32Bit()
                           ? NativeMethods.PasswordDlgNoMethod32(windowHandle, ref method, password, size)
                           : NativeMethods.PasswordDlgNoMethod64(windowHandle, ref method, password, size);
        }

        /// <summary>
        /// Shows the password dialog with a method choice, and the chosen method comes back through
        /// method. The password string is built from the buffer only when the dialog returns true;
        /// otherwise it is null.
        /// </summary>
        public static Boolean PasswordDlg(IntPtr windowHandle, ref Encryption method, out String password)
        {
            StringBuilder buffer = new StringBuilder(128);

            Boolean result = Misc.PasswordDlg(windowHandle, ref method, buffer, buffer.Capacity + 1);

            password = result ? buffer.ToString() : null;
            return result;
        }

        /// <summary>
        /// Same flow without a method choice: method starts as CRYPT_NONE and whatever native code
        /// leaves in it is dropped, so callers get only the password or null.
        /// </summary>
        public static Boolean PasswordDlg(IntPtr windowHandle, out String password)
        {
            StringBuilder buffer = new StringBuilder(128);
            Encryption method = Encryption.CRYPT_NONE;

            Boolean result = Misc.PasswordDlgNoMethod(windowHandle, ref method, buffer, buffer.Capacity + 1);

            password = result ? buffer.ToString() : null;
            return result;
        }

        public static Boolean IsEnterprise()
        {
            return NativeMethods.Is32Bit()
                         ? NativeMethods.IsEnterprise32()
                         : NativeMethods.IsEnterprise64();
        }

        public static Boolean IsRegistered()
        {
            return NativeMethods.Is32Bit()
                         ? NativeMethods.IsRegistered32()
                         : NativeMethods.IsRegistered64();
        }

        public static void Register(IntPtr windowHandle)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.Register32(windowHandle);
            else
                NativeMethods.Register64(windowHandle);
        }

        /// <summary>
        /// The caller owns both buffers and states their sizes; nothing is converted here, so the
        /// caller reads name and code from the builders after the call.
        /// </summary>
        public static void GetRegInfo(StringBuilder name, Int32 nameSize, StringBuilder code, Int32 codeSize)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.GetRegInfo32(name, nameSize, code, codeSize);
            else
                NativeMethods.GetRegInfo64(name, nameSize, code, codeSize);
        }

        public static void Purchase(IntPtr windowHandle, String param)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.Purchase32(windowHandle, param);
            else
                NativeMethods.Purchase64(windowHandle, param);
        }

        public static Int32 CreateMail(String attachmentName)
        {
            return NativeMethods.Is32Bit() ? NativeMethods.CreateMail32(attachmentName) : NativeMethods.CreateMail64(attachmentName);
        }

        public static void CheckForUpdates(IntPtr windowHandle, Boolean manual)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.CheckForUpdates32(windowHandle, manual);
            else
                NativeMethods.CheckForUpdates64(windowHandle, manual);
        }

        public static void WebHelpWithProdVid(IntPtr windowHandle, String topic, String parameter, String proc, String vid)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.WebHelpWithProdVid32(windowHandle, topic, parameter, proc, vid);
            else
                NativeMethods.WebHelpWithProdVid64(windowHandle, topic, parameter, proc, vid);
        }

        private static void GetLanguageCode_VB(StringBuilder language)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.GetLanguageCode_VB32(language);
            else
                NativeMethods.GetLanguageCode_VB64(language);
        }

        public static void GetLanguageCode(out String language)
        {
            // The buffer starts as eight spaces, so it already has that length when native code
            // writes into it; the result is returned without trimming.
            StringBuilder buffer = new StringBuilder("        ");

            GetLanguageCode_VB(buffer);
            language = buffer.ToString();
        }

        public static void WzgateWithProdVid(String templage, String prod, String vid)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.WzgateWithProdVid32(templage, prod, vid);
            else
                NativeMethods.WzgateWithProdVid64(templage, prod, vid);
        }

        /// <summary>
        /// Returns the native version value and fills license through the out parameter.
        /// </summary>
        public static UInt32 GetQuavoTorVersionInfo(out UInt32 license)
        {
            return NativeMethods.Is32Bit()
                         ? NativeMethods.GetQuavoTorVersionInfo32(out license)
                         : NativeMethods.GetQuavoTorVersionInfo64(out license);
        }

        public static bool GetWZVerRangeForExpress(out UInt32 minVer, out UInt32 maxVer)
        {
            return NativeMethods.Is32Bit()
                        ? NativeMethods.GetWZVerRangeForExpress32(out minVer, out maxVer)
                        : NativeMethods.GetWZVerRangeForExpress64(out minVer, out maxVer);
        }

        /// <summary>
        /// Builds a query string from prod, vid, the language code and two bitness markers, then
        /// hands it to Process.Start to open. For a 32-bit process on 64-bit Windows, processBits
        /// is "32" and osBits is "64".
        /// </summary>
        public static void OpenKBPage(String prod, String vid)
        {
            String langCode;

            // Bitness of this process as the native layer reports it.
            String processBits;
            if (NativeMethods.Is32Bit())
                processBits = "32";
            else
                processBits = "64";

            // Bitness of Windows itself, which differs from the process's bitness when a 32-bit
            // process runs under WOW64.
            String osBits;
            if (Misc.Is64BitOperatingSystem())
                osBits = "64";
            else
                osBits = "32";

            Misc.GetLanguageCode(out langCode);
            Process.Start(String.Format("http://www.vendor.example/wzgate.cgi?prod={0}&vid={1}&lang={2}&url=kb.vendor.example/kb/&wzbits={3}&osbits={4}",
                                        prod, vid, langCode, processBits, osBits));
        }

        /// <summary>
        /// A 64-bit process can run only on 64-bit Windows, so a pointer size of 8 settles the
        /// question at once. A 32-bit process is on 64-bit Windows only when it runs under WOW64,
        /// which IsWow64Process reports.
        /// </summary>
        private static bool Is64BitOperatingSystem()
        {
            // Any Pure 64-Bit applications will work
            if (IntPtr.Size == 8)
                return true;

            bool isWow64;
            // The export is checked first, so the call is never made where kernel32 lacks
            // IsWow64Process. A failed call and a false answer both yield false.
            return DoesWin32MethodExist("kernel32.dll", "IsWow64Process")
                && NativeMethods.IsWow64Process(NativeMethods.GetCurrentProcess(), out isWow64)
                && isWow64;
        }

        /// <summary>
        /// True only when the module is already loaded in this process and exports methodName.
        /// GetModuleHandle does not load a module, so a module that isn't loaded reads as absent.
        /// </summary>
        private static bool DoesWin32MethodExist(string moduleName, string methodName)
        {
            IntPtr moduleHandle = NativeMethods.GetModuleHandle(moduleName);
            if (moduleHandle == IntPtr.Zero)
            {
                return false;
            }
            return (NativeMethods.GetProcAddress(moduleHandle, methodName) != IntPtr.Zero);
        }

        /// <summary>
        /// Chooses the entry point by pointer size directly: 4 bytes selects the 32-bit export.
        /// </summary>
        private static UInt16 GetQuavoTorFIPSSetting()
        {
            return IntPtr.Size == 4 ? NativeMethods.GetQuavoTorFIPSSetting32() : NativeMethods.GetQuavoTorFIPSSetting64();
        }

        /// <summary>
        /// Also chooses by pointer size and returns the native status code unchanged.
        /// </summary>
        public static UInt16 TryToShowWarningOrErrorMessage(IntPtr parent, bool forceToShow, bool isCourier)
        {
            return IntPtr.Size == 4
                        ? NativeMethods.TryToShowWarningOrErrorMessage32(parent, forceToShow, isCourier)
                        : NativeMethods.TryToShowWarningOrErrorMessage64(parent, forceToShow, isCourier);
        }

        /// <summary>
        /// Passes the caller's StringBuilder with no size argument; the caller reads the password
        /// from it after the call.
        /// </summary>
        public static bool GetPasswordDlg(IntPtr hwnd, ref Encryption encryption, StringBuilder s)
        {
            return NativeMethods.Is32Bit() ? 
                NativeMethods.PasswordDlg_Office32(hwnd, ref encryption, s) :
                NativeMethods.PasswordDlg_Office64(hwnd, ref encryption, s);
        }


/// <summary>
/// Used by SaveZipDialog.Show. pfn receives the strings the dialog reports, and the ref arguments
/// carry the encryption, compression and conversion choices in and out. checkDefaultValueCB is
/// handed to native code so it can ask about conversion options.
/// </summary>
internal static bool SaveAsZipDlg(IntPtr hwnd, string initFolder, string defaultName, NativeMethods.StoreStringHandle pfn, ref Encryption encryptMethod, ref Compression compression, ref ConversionFlag conversionFlag, NativeMethods.CheckDefaultValueCallBack checkDefaultValueCB)
{
            bool result;
            if (NativeMethods.Is32Bit())
            {
                result = NativeMethods.SaveAsZipDlg32(hwnd, initFolder, defaultName, pfn, ref encryptMethod, ref compression, ref conversionFlag, checkDefaultValueCB);
            }
            else
            {
                result = NativeMethods.SaveAsZipDlg64(hwnd, initFolder, defaultName, pfn, ref encryptMethod, ref compression, ref conversionFlag, checkDefaultValueCB);
            }
            return result;
        }

        /// <summary>
        /// Allocates a 1024-character buffer. publicKey is set only when the native call returns 1;
        /// for any other result it is null, and the code is still returned so the caller can tell
        /// the outcomes apart.
        /// </summary>
        public static int GetPublicKeyResult(out string publicKey)
        {
            StringBuilder sb = new StringBuilder(1024);
            int result = 0;
            if (NativeMethods.Is32Bit())
            {
                result = NativeMethods.GetPublicKeyResult32(sb, (int)sb.Capacity + 1);
            }
            else
            {
                result = NativeMethods.GetPublicKeyResult64(sb, (int)sb.Capacity + 1);
            }
            publicKey = (result == 1) ? sb.ToString() : null;
            return result;
        }

        /// <summary>
        /// Logging calls choose by pointer size: 4 bytes selects the 32-bit export, anything else
        /// the 64-bit one.
        /// </summary>
        public static void LogLaunch()
        {
            if (IntPtr.Size == 4)
            {
                NativeMethods.LogLaunch32();
            }
            else
            {
                NativeMethods.LogLaunch64();
            }
        }

        public static void LogExit()
        {
            if (IntPtr.Size == 4)
            {
                NativeMethods.LogExit32();
            }
            else
            {
                NativeMethods.LogExit64();
            }
        }

        public static void LogAppletFeature(string eventName, string eventProperties)
        {
            if (IntPtr.Size == 4)
            {
                NativeMethods.LogAppletFeature32(eventName, eventProperties);
            }
            else
            {
                NativeMethods.LogAppletFeature64(eventName, eventProperties);
            }
        }

        /// <summary>
        /// Returns the native answer for hwnd unchanged.
        /// </summary>
        public static bool CheckRequirePro(IntPtr hwnd)
        {
            return IntPtr.Size == 4 ? 
                NativeMethods.CheckRequirePro32(hwnd) :
                NativeMethods.CheckRequirePro64(hwnd);
        }
    }
}
