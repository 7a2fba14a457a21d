/*
 * Reports whether Windows is 64-bit: a 64-bit process settles it at once, while a 32-bit process
 * asks whether it runs under WOW64, calling IsWow64Process only if kernel32.dll exports it.
 */
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.WPFUI
{
    static internal class OperatingSystemBits
    {
        public static bool Is64BitOperatingSystem()
        {
            //faster in case we're running in a 64bit process
            if (System.Environment.Is64BitProcess)
                return true;

            bool isWow;
            // The short-circuiting && checks that the export exists before making the native call.
            return (DoesWin32MethodExist("kernel32.dll", "IsWow64Process")
                    && NativeMethods.IsWow64Process(NativeMethods.GetCurrentProcess(), out isWow)
                    && isWow);
        }
        static bool DoesWin32MethodExist(string moduleName, string methodName)
        {
            System.IntPtr moduleHandle = NativeMethods.GetModuleHandle(moduleName);
            // The module must already be loaded, because GetModuleHandle does not load it.
            if (moduleHandle == System.IntPtr.Zero)
                return false;
            return (NativeMethods.GetProcAddress(moduleHandle, methodName) != System.IntPtr.Zero);
        }
    }
    
}
