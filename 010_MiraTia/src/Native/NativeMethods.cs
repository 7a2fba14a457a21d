/*
 * This class is a plain P/Invoke surface: apart from Is32Bit, each member goes straight to native
 * code, and nothing here holds state beyond the library names. Each entry point is bound twice, so
 * a caller must pick the 32 or 64 variant, because loading a DLL of the other bitness throws
 * BadImageFormatException at the first call. Strings cross as UTF-16 pointers wherever
 * CharSet.Unicode is set. StringBuilder parameters are output buffers that the caller sizes.
 * Delegates handed to dialogs become native thunks that stay valid only as long as the delegate
 * object lives.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using MiraTia.API;

namespace MiraTia
{
    /// <summary>
    /// Declarations of the libapi exports (zip context, dialogs, nag/register/purchase, logging) and
    /// the few kernel32 calls the wrappers use. Each export comes as a 32/64 pair with the same entry
    /// point; the wrappers pick one by process bitness.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The library is resolved through the normal DLL search at the first call of an import
        /// naming it, not when the class loads.
        /// </summary>
        private const string LIBAPI32 = "libapi32.dll";
        /// <summary>
        /// In a 64-bit process only imports naming this library can be called; the 32-bit name
        /// would throw when first used.
        /// </summary>
        private const string LIBAPI64 = "libapi64.dll";
        /// <summary>
        /// The kernel32 imports need no 32/64 split, since the system maps the right module for the
        /// process.
        /// </summary>
        private const string Kernel32 = "kernel32.dll";

        /// <summary>
        /// Receives one string from a native dialog; the dialogs call it once per value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        internal delegate int StoreStringHandle([MarshalAs(UnmanagedType.LPWStr)] string s);

        /// <summary>
        /// Asked by the save-as-zip dialog whether the options of a chosen conversion are set.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        internal delegate int CheckDefaultValueCallBack(ConversionFlag flag, IntPtr owner);

        /// <summary>
        /// Returns true in any 32-bit process, including one running under WOW64 on 64-bit Windows;
        /// IsWow64Process tells those two cases apart.
        /// </summary>
        internal static bool Is32Bit()
        {
            return IntPtr.Size == 4;
        }

        // Zip context
        [DllImport(LIBAPI32, EntryPoint = "CreateZipContext")] internal static extern IntPtr CreateZipContext32();
        /// <summary>
        /// Returns the native context handle that the later zip calls take as their first argument;
        /// it belongs to the library that created it.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "CreateZipContext")] internal static extern IntPtr CreateZipContext64();
        [DllImport(LIBAPI32, EntryPoint = "DestroyZipContext")] internal static extern void DestroyZipContext32(IntPtr context);
        /// <summary>
        /// Release the context through the DestroyZipContext of the same bitness that created it;
        /// the handle must not be passed anywhere after this.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "DestroyZipContext")] internal static extern void DestroyZipContext64(IntPtr context);
        [DllImport(LIBAPI32, EntryPoint = "SetZipName", CharSet = CharSet.Unicode)] internal static extern void SetZipName32(IntPtr context, string name);
        /// <summary>
        /// The string is marshalled as a null-terminated UTF-16 pointer that is valid only during
        /// the call, so native code has to copy it to keep it.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "SetZipName", CharSet = CharSet.Unicode)] internal static extern void SetZipName64(IntPtr context, string name);
        [DllImport(LIBAPI32, EntryPoint = "SetTempFolder", CharSet = CharSet.Unicode)] internal static extern void SetTempFolder32(IntPtr context, string folder);
        [DllImport(LIBAPI64, EntryPoint = "SetTempFolder", CharSet = CharSet.Unicode)] internal static extern void SetTempFolder64(IntPtr context, string folder);
        [DllImport(LIBAPI32, EntryPoint = "AddFile", CharSet = CharSet.Unicode)] internal static extern void AddFile32(IntPtr context, string name);
        /// <summary>
        /// Takes one name per call.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "AddFile", CharSet = CharSet.Unicode)] internal static extern void AddFile64(IntPtr context, string name);
        [DllImport(LIBAPI32, EntryPoint = "SetEncrypt")] internal static extern void SetEncrypt32(IntPtr context, Encryption method);
        /// <summary>
        /// The Encryption value crosses as its underlying integer.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "SetEncrypt")] internal static extern void SetEncrypt64(IntPtr context, Encryption method);
        [DllImport(LIBAPI32, EntryPoint = "SetPassword", CharSet = CharSet.Unicode)] internal static extern void SetPassword32(IntPtr context, string password);
        [DllImport(LIBAPI64, EntryPoint = "SetPassword", CharSet = CharSet.Unicode)] internal static extern void SetPassword64(IntPtr context, string password);
        [DllImport(LIBAPI32, EntryPoint = "SetCompression")] internal static extern void SetCompression32(IntPtr context, Compression method);
        /// <summary>
        /// Compression also crosses as an integer, so any value of the enum's underlying type can
        /// be passed.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "SetCompression")] internal static extern void SetCompression64(IntPtr context, Compression method);
        [DllImport(LIBAPI32, EntryPoint = "SetDuplicateReferences")] internal static extern void SetDuplicateReferences32(IntPtr context, bool value);
        /// <summary>
        /// A bool with no MarshalAs is passed as a 4-byte Win32 BOOL, which is the P/Invoke
        /// default.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "SetDuplicateReferences")] internal static extern void SetDuplicateReferences64(IntPtr context, bool value);
        [DllImport(LIBAPI32, EntryPoint = "SetIgnoreInUse")] internal static extern void SetIgnoreInUse32(IntPtr context, bool value);
        [DllImport(LIBAPI64, EntryPoint = "SetIgnoreInUse")] internal static extern void SetIgnoreInUse64(IntPtr context, bool value);
        [DllImport(LIBAPI32, EntryPoint = "Zip")] internal static extern int Zip32(IntPtr windowHandle, IntPtr context);
        /// <summary>
        /// Both Zip and UnZip return an int status that is passed back unchanged for the wrapper to
        /// interpret.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "Zip")] internal static extern int Zip64(IntPtr windowHandle, IntPtr context);
        [DllImport(LIBAPI32, EntryPoint = "UnZip")] internal static extern int UnZip32(IntPtr windowHandle, IntPtr context);
        [DllImport(LIBAPI64, EntryPoint = "UnZip")] internal static extern int UnZip64(IntPtr windowHandle, IntPtr context);
        [DllImport(LIBAPI32, EntryPoint = "ResultsNag")] internal static extern bool ResultsNag32(IntPtr windowHandle, IntPtr context);
        /// <summary>
        /// The bool return is read as a 4-byte BOOL, where any nonzero value gives true.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "ResultsNag")] internal static extern bool ResultsNag64(IntPtr windowHandle, IntPtr context);
        [DllImport(LIBAPI32, EntryPoint = "SetPublicKey", CharSet = CharSet.Unicode)] internal static extern void SetPublicKey32(IntPtr context, string publicKey);
        [DllImport(LIBAPI64, EntryPoint = "SetPublicKey", CharSet = CharSet.Unicode)] internal static extern void SetPublicKey64(IntPtr context, string publicKey);
        [DllImport(LIBAPI32, EntryPoint = "SetPublicKeyResult")] internal static extern void SetPublicKeyResult32(IntPtr context, PKCStatus result);
        /// <summary>
        /// PKCStatus is passed to the context as its integer value.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "SetPublicKeyResult")] internal static extern void SetPublicKeyResult64(IntPtr context, PKCStatus result);
        [DllImport(LIBAPI32, EntryPoint = "GetFile", CharSet = CharSet.Unicode)] internal static extern int GetFile32(IntPtr windowHandle, IntPtr context, StringBuilder file, bool loaded);
        /// <summary>
        /// The StringBuilder is an in/out buffer sized by its capacity. No length goes with it, so
        /// the caller must create it large enough before the call. The loaded flag crosses as a
        /// 4-byte BOOL.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "GetFile", CharSet = CharSet.Unicode)] internal static extern int GetFile64(IntPtr windowHandle, IntPtr context, StringBuilder file, bool loaded);
        [DllImport(LIBAPI32, EntryPoint = "GetPublicKeyResult", CharSet = CharSet.Unicode)] internal static extern int GetPublicKeyResult32(StringBuilder publicKey, int size);
        /// <summary>
        /// Here the buffer's size goes in beside it as an int, and the int return is handed back
        /// unchanged.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "GetPublicKeyResult", CharSet = CharSet.Unicode)] internal static extern int GetPublicKeyResult64(StringBuilder publicKey, int size);

        // Dialogs
        [DllImport(LIBAPI32, EntryPoint = "ManualZipNewDlg", CharSet = CharSet.Unicode)]
        internal static extern bool ManualZipNewDlg32(IntPtr windowHandle, string path, string ext, StoreStringHandle pfn, ref Encryption encryption, ref bool nameFromDate, ref Compression compression);
        /// <summary>
        /// The marshaller keeps pfn alive for the length of this call, but native code must not
        /// keep its pointer after returning. Each ref value is read by the native side and copied
        /// back into the caller's variable on return.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "ManualZipNewDlg", CharSet = CharSet.Unicode)]
        internal static extern bool ManualZipNewDlg64(IntPtr windowHandle, string path, string ext, StoreStringHandle pfn, ref Encryption encryption, ref bool nameFromDate, ref Compression compression);
        /// <summary>
        /// This call takes two callbacks: pfn receives strings, and checkDefaultValueCB is called
        /// during the dialog with a flag and an owner window, returning an int.
        /// </summary>
        [DllImport(LIBAPI32, EntryPoint = "SaveAsZipDlg", CharSet = CharSet.Unicode)]
        internal static extern bool SaveAsZipDlg32(IntPtr hwnd, string initFolder, string defaultName, StoreStringHandle pfn, ref Encryption encryptMethod, ref Compression compression, ref ConversionFlag conversionFlag, CheckDefaultValueCallBack checkDefaultValueCB);
        /// <summary>
        /// The three ref values, including conversionFlag, come back holding whatever the dialog
        /// wrote into them.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "SaveAsZipDlg", CharSet = CharSet.Unicode)]
        internal static extern bool SaveAsZipDlg64(IntPtr hwnd, string initFolder, string defaultName, StoreStringHandle pfn, ref Encryption encryptMethod, ref Compression compression, ref ConversionFlag conversionFlag, CheckDefaultValueCallBack checkDefaultValueCB);
        /// <summary>
        /// The chosen paths arrive only through pfn. The bool return is separate from them, so the
        /// caller gathers the strings inside the callback.
        /// </summary>
        [DllImport(LIBAPI32, EntryPoint = "FileSelectDlg", CharSet = CharSet.Unicode)] internal static extern bool FileSelectDlg32(IntPtr windowHandle, string path, StoreStringHandle pfn);
        [DllImport(LIBAPI64, EntryPoint = "FileSelectDlg", CharSet = CharSet.Unicode)] internal static extern bool FileSelectDlg64(IntPtr windowHandle, string path, StoreStringHandle pfn);
        [DllImport(LIBAPI32, EntryPoint = "FileSelectPDFsDlg", CharSet = CharSet.Unicode)] internal static extern bool FileSelectPDFsDlg32(IntPtr windowHandle, string path, StoreStringHandle pfn);
        /// <summary>
        /// Has the same parameters as FileSelectDlg and differs only in the entry point it binds.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "FileSelectPDFsDlg", CharSet = CharSet.Unicode)] internal static extern bool FileSelectPDFsDlg64(IntPtr windowHandle, string path, StoreStringHandle pfn);
        [DllImport(LIBAPI32, EntryPoint = "PasswordDlg", CharSet = CharSet.Unicode)] internal static extern bool PasswordDlg32(IntPtr windowHandle, ref Encryption method, StringBuilder password, int size);
        /// <summary>
        /// The password comes back in the StringBuilder, with its size passed next to it, while
        /// method is read and written back through ref.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "PasswordDlg", CharSet = CharSet.Unicode)] internal static extern bool PasswordDlg64(IntPtr windowHandle, ref Encryption method, StringBuilder password, int size);
        [DllImport(LIBAPI32, EntryPoint = "PasswordDlgNoMethod", CharSet = CharSet.Unicode)] internal static extern bool PasswordDlgNoMethod32(IntPtr windowHandle, ref Encryption method, StringBuilder password, int size);
        /// <summary>
        /// Has the same signature as PasswordDlg, so callers can use the two interchangeably at the
        /// marshalling level.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "PasswordDlgNoMethod", CharSet = CharSet.Unicode)] internal static extern bool PasswordDlgNoMethod64(IntPtr windowHandle, ref Encryption method, StringBuilder password, int size);
        [DllImport(LIBAPI32, EntryPoint = "PasswordDlg_Office", CharSet = CharSet.Unicode)] internal static extern bool PasswordDlg_Office32(IntPtr hwnd, ref Encryption encryption, StringBuilder s);
        /// <summary>
        /// No length goes with this buffer, so only the capacity set by the caller before the call
        /// sizes it.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "PasswordDlg_Office", CharSet = CharSet.Unicode)] internal static extern bool PasswordDlg_Office64(IntPtr hwnd, ref Encryption encryption, StringBuilder s);

        // Evaluation, registration, purchase
        [DllImport(LIBAPI32, EntryPoint = "IsEvalExpired")] internal static extern bool IsEvalExpired32();
        /// <summary>
        /// Takes no arguments and returns a 4-byte BOOL.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "IsEvalExpired")] internal static extern bool IsEvalExpired64();
        [DllImport(LIBAPI32, EntryPoint = "Nag")] internal static extern bool Nag32(IntPtr windowHandle);
        /// <summary>
        /// The Nag entry points each take only an owner window and return a BOOL.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "Nag")] internal static extern bool Nag64(IntPtr windowHandle);
        [DllImport(LIBAPI32, EntryPoint = "NagWithContinue")] internal static extern bool NagWithContinue32(IntPtr windowHandle);
        [DllImport(LIBAPI64, EntryPoint = "NagWithContinue")] internal static extern bool NagWithContinue64(IntPtr windowHandle);
        [DllImport(LIBAPI32, EntryPoint = "NagNoEvalDialog")] internal static extern bool NagNoEvalDialog32(IntPtr windowHandle);
        [DllImport(LIBAPI64, EntryPoint = "NagNoEvalDialog")] internal static extern bool NagNoEvalDialog64(IntPtr windowHandle);
        [DllImport(LIBAPI32, EntryPoint = "IsEnterprise")] internal static extern bool IsEnterprise32();
        [DllImport(LIBAPI64, EntryPoint = "IsEnterprise")] internal static extern bool IsEnterprise64();
        [DllImport(LIBAPI32, EntryPoint = "IsRegistered")] internal static extern bool IsRegistered32();
        [DllImport(LIBAPI64, EntryPoint = "IsRegistered")] internal static extern bool IsRegistered64();
        [DllImport(LIBAPI32, EntryPoint = "Register")] internal static extern void Register32(IntPtr windowHandle);
        /// <summary>
        /// Returns nothing, so the managed side learns no result from this call.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "Register")] internal static extern void Register64(IntPtr windowHandle);
        [DllImport(LIBAPI32, EntryPoint = "GetRegInfo", CharSet = CharSet.Unicode)] internal static extern void GetRegInfo32(StringBuilder name, int nameSize, StringBuilder code, int codeSize);
        /// <summary>
        /// Fills two buffers in one call, and each size argument belongs to the buffer just before
        /// it.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "GetRegInfo", CharSet = CharSet.Unicode)] internal static extern void GetRegInfo64(StringBuilder name, int nameSize, StringBuilder code, int codeSize);
        [DllImport(LIBAPI32, EntryPoint = "Purchase", CharSet = CharSet.Unicode)] internal static extern void Purchase32(IntPtr windowHandle, string param);
        /// <summary>
        /// The param string is passed in only and returns nothing.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "Purchase", CharSet = CharSet.Unicode)] internal static extern void Purchase64(IntPtr windowHandle, string param);
        [DllImport(LIBAPI32, EntryPoint = "CheckRequirePro")] internal static extern bool CheckRequirePro32(IntPtr hwnd);
        [DllImport(LIBAPI64, EntryPoint = "CheckRequirePro")] internal static extern bool CheckRequirePro64(IntPtr hwnd);
        [DllImport(LIBAPI32, EntryPoint = "GetQuavoTorVersionInfo")] internal static extern uint GetQuavoTorVersionInfo32(out uint license);
        /// <summary>
        /// The version comes back as the uint return and license through out, so nothing is passed
        /// in for it.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "GetQuavoTorVersionInfo")] internal static extern uint GetQuavoTorVersionInfo64(out uint license);
        [DllImport(LIBAPI32, EntryPoint = "GetWZVerRangeForExpress")] internal static extern bool GetWZVerRangeForExpress32(out uint minVer, out uint maxVer);
        /// <summary>
        /// Both bounds are out parameters written by the native side, and the BOOL result is
        /// returned separately from them.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "GetWZVerRangeForExpress")] internal static extern bool GetWZVerRangeForExpress64(out uint minVer, out uint maxVer);
        [DllImport(LIBAPI32, EntryPoint = "CheckForUpdates")] internal static extern void CheckForUpdates32(IntPtr windowHandle, bool manual);
        /// <summary>
        /// manual crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "CheckForUpdates")] internal static extern void CheckForUpdates64(IntPtr windowHandle, bool manual);

        // Encryption policy and validation
        [DllImport(LIBAPI32, EntryPoint = "AllowedEncryptMethods")] internal static extern Encryption AllowedEncryptMethods32();
        /// <summary>
        /// The integer returned is cast to Encryption, so values outside its named members can
        /// appear.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "AllowedEncryptMethods")] internal static extern Encryption AllowedEncryptMethods64();
        [DllImport(LIBAPI32, EntryPoint = "SetNoEncryption")] internal static extern void SetNoEncryption32(bool value);
        /// <summary>
        /// These two setters take no context handle, unlike the Set* calls on a zip context.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "SetNoEncryption")] internal static extern void SetNoEncryption64(bool value);
        [DllImport(LIBAPI32, EntryPoint = "SetAlwaysEncrypt")] internal static extern void SetAlwaysEncrypt32(bool value);
        [DllImport(LIBAPI64, EntryPoint = "SetAlwaysEncrypt")] internal static extern void SetAlwaysEncrypt64(bool value);
        [DllImport(LIBAPI32, EntryPoint = "ValidateFilespec", CharSet = CharSet.Unicode)] internal static extern ValidateFileResult ValidateFilespec32(string filespec, ValidateFileFlag flags);
        /// <summary>
        /// The flags are passed, and the result returned, as their enum integers.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "ValidateFilespec", CharSet = CharSet.Unicode)] internal static extern ValidateFileResult ValidateFilespec64(string filespec, ValidateFileFlag flags);
        [DllImport(LIBAPI32, EntryPoint = "GetQuavoTorFIPSSetting")] internal static extern ushort GetQuavoTorFIPSSetting32();
        /// <summary>
        /// Returns a 16-bit value, which ushort holds unchanged.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "GetQuavoTorFIPSSetting")] internal static extern ushort GetQuavoTorFIPSSetting64();
        [DllImport(LIBAPI32, EntryPoint = "TryToShowWarningOrErrorMessage")] internal static extern ushort TryToShowWarningOrErrorMessage32(IntPtr parent, bool forceToShow, bool isCourier);
        /// <summary>
        /// Takes an owner window and two BOOLs, and returns a 16-bit value.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "TryToShowWarningOrErrorMessage")] internal static extern ushort TryToShowWarningOrErrorMessage64(IntPtr parent, bool forceToShow, bool isCourier);

        // Mail, help, web
        [DllImport(LIBAPI32, EntryPoint = "CreateMail", CharSet = CharSet.Unicode)] internal static extern int CreateMail32(string attachmentName);
        /// <summary>
        /// Takes one attachment name in and returns an int status.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "CreateMail", CharSet = CharSet.Unicode)] internal static extern int CreateMail64(string attachmentName);
        [DllImport(LIBAPI32, EntryPoint = "WebHelpWithProdVid", CharSet = CharSet.Unicode)] internal static extern void WebHelpWithProdVid32(IntPtr windowHandle, string topic, string parameter, string proc, string vid);
        /// <summary>
        /// Passes four strings, each marshalled as a UTF-16 pointer valid only during the call.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "WebHelpWithProdVid", CharSet = CharSet.Unicode)] internal static extern void WebHelpWithProdVid64(IntPtr windowHandle, string topic, string parameter, string proc, string vid);
        [DllImport(LIBAPI32, EntryPoint = "GetLanguageCode_VB", CharSet = CharSet.Unicode)] internal static extern void GetLanguageCode_VB32(StringBuilder language);
        /// <summary>
        /// This output buffer has no length argument, so the caller sets the capacity beforehand.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "GetLanguageCode_VB", CharSet = CharSet.Unicode)] internal static extern void GetLanguageCode_VB64(StringBuilder language);
        [DllImport(LIBAPI32, EntryPoint = "WzgateWithProdVid", CharSet = CharSet.Unicode)] internal static extern void WzgateWithProdVid32(string templage, string prod, string vid);
        /// <summary>
        /// Takes no window handle, unlike the help call above.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "WzgateWithProdVid", CharSet = CharSet.Unicode)] internal static extern void WzgateWithProdVid64(string templage, string prod, string vid);

        // Logging
        [DllImport(LIBAPI32, EntryPoint = "LogLaunch")] internal static extern void LogLaunch32();
        /// <summary>
        /// Both logging hooks take no arguments and return nothing.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "LogLaunch")] internal static extern void LogLaunch64();
        [DllImport(LIBAPI32, EntryPoint = "LogExit")] internal static extern void LogExit32();
        [DllImport(LIBAPI64, EntryPoint = "LogExit")] internal static extern void LogExit64();
        [DllImport(LIBAPI32, EntryPoint = "LogAppletFeature", CharSet = CharSet.Unicode)] internal static extern void LogAppletFeature32(string eventName, string eventProperties);
        /// <summary>
        /// The event name and the properties string are each passed as UTF-16.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "LogAppletFeature", CharSet = CharSet.Unicode)] internal static extern void LogAppletFeature64(string eventName, string eventProperties);

        // Sign-up
        [DllImport(LIBAPI32, EntryPoint = "ZenlaRoSignup", CharSet = CharSet.Unicode)] internal static extern ZECStatus ZenlaRoSignup32(IntPtr owner, string regKey, ref ZenlaRoUrlParam param, ref ZECUserInfo info);
        /// <summary>
        /// Each ref struct is marshalled in by its layout and copied back after the call, so the
        /// native side can fill info; the status returns as a ZECStatus integer.
        /// </summary>
        [DllImport(LIBAPI64, EntryPoint = "ZenlaRoSignup", CharSet = CharSet.Unicode)] internal static extern ZECStatus ZenlaRoSignup64(IntPtr owner, string regKey, ref ZenlaRoUrlParam param, ref ZECUserInfo info);

        // kernel32
        [DllImport(Kernel32, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsWow64Process(IntPtr hProcess, [MarshalAs(UnmanagedType.Bool)] out bool wow64Process);
        /// <summary>
        /// Returns a pseudo-handle for the current process that needs no closing; it is the handle
        /// IsWow64Process takes to check this process.
        /// </summary>
        [DllImport(Kernel32)] internal static extern IntPtr GetCurrentProcess();
        /// <summary>
        /// Only finds modules already loaded and adds no reference, so the returned handle is not
        /// freed.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Unicode)] internal static extern IntPtr GetModuleHandle(string moduleName);
        /// <summary>
        /// GetProcAddress accepts only ANSI names, hence CharSet.Ansi, and BestFitMapping false
        /// keeps non-ASCII characters from being mapped to look-alikes.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Ansi, BestFitMapping = false)] internal static extern IntPtr GetProcAddress(IntPtr module, string procName);
        /// <summary>
        /// SafeWaitHandle keeps the handle from being closed during the wait, and SetLastError lets
        /// callers read Marshal.GetLastWin32Error after WAIT_FAILED; a value of -1 for milliseconds
        /// means INFINITE.
        /// </summary>
        [DllImport(Kernel32, SetLastError = true)] internal static extern uint WaitForSingleObject(SafeWaitHandle handle, int milliseconds);
    }
}
