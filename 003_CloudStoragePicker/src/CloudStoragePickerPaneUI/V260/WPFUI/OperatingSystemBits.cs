using System;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// This is a class that provides functions for gagthering information about the bits
    /// and butes of the operating system.  Informtion such as IF we are running on 
    /// a 32 or 64 bit operating system.
    /// </summary>
    internal static class OperatingSystemBits
    {
        /// <summary>
        /// Determines for sure if this is a 64 bit OS
        /// </summary>
        public static bool Is64BitOperatingSystem()
        {
            // A 64-bit process can only run on a 64-bit OS, so the pointer size settles it.
            if (IntPtr.Size == 8)
                return true;
            bool retVal;
            // The export is checked first so a kernel32 without IsWow64Process gives false instead
            // of a failed call; retVal is read only after the call succeeds.
            return
                DoesWin32MethodExist("kernel32.dll", "IsWow64Process") &&
                NativeMethods.IsWow64Process(NativeMethods.GetCurrentProcess(), out retVal) &&
                retVal;
        }

        private static bool DoesWin32MethodExist(string moduleName, string methodName)
        {
            var moduleHandle = NativeMethods.GetModuleHandle(moduleName);
            // A module not already loaded counts as missing.
            if (moduleHandle == IntPtr.Zero)
                return false;
            return NativeMethods.GetProcAddress(moduleHandle, methodName) != IntPtr.Zero;
        }
    }
}
