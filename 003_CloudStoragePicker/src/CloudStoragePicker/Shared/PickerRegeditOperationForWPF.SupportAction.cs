using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PickerRegeditOperationForWPF
    {
        /// <summary>
        /// Whether Windows offers the shell verb (edit, print ...) for files of the extension: the
        /// extension's file type (HKCR\.ext, default value) or the extension itself has a
        /// shell\verb\command key. False for an empty extension.
        /// </summary>
        public static bool SupportAction(string action, string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return false;
            using (var extKey = Registry.ClassesRoot.OpenSubKey(extension))
            {
                if (extKey == null)
                    return false;
                if (HasVerb(extKey, action))
                    return true;
                var progId = extKey.GetValue(null) as string;
                if (string.IsNullOrEmpty(progId))
                    return false;
                using (var typeKey = Registry.ClassesRoot.OpenSubKey(progId))
                    return typeKey != null && HasVerb(typeKey, action);
            }
        }

        private static bool HasVerb(RegistryKey key, string action)
        {
            using (var command = key.OpenSubKey(@"shell\" + action + @"\command"))
                return command != null;
        }
    }
}
