using System.IO;

namespace PIIScanner.WPFUI.Utils
{
    /// <summary>
    /// File copy used when gathering files to scan. The copy is a plain file-system copy, so a
    /// file under enterprise data protection keeps the protection the system gives its copies.
    /// </summary>
    internal static class EDPHelper
    {
        public static void FileCopy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }
    }
}
