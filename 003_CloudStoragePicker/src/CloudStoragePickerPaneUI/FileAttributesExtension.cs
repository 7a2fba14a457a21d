/*
 * Turns a FileAttributes value into the panes' letter code: each set flag of Flags adds the letter
 * at its index in Letters, e.g. ReadOnly|Archive gives "RA", and with no listed flag set the
 * result is an empty string.
 */
using System.IO;
using System.Text;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The panes' Attributes column: one letter per attribute set, in the attributes' bit order.
    /// </summary>
    public static class FileAttributesExtension
    {
        private static readonly FileAttributes[] Flags =
        {
            FileAttributes.ReadOnly, FileAttributes.Hidden, FileAttributes.System, FileAttributes.Directory,
            FileAttributes.Archive, FileAttributes.Normal, FileAttributes.Temporary, FileAttributes.SparseFile,
            FileAttributes.ReparsePoint, FileAttributes.Compressed, FileAttributes.Offline,
            FileAttributes.NotContentIndexed, FileAttributes.Encrypted
        };

        /// <summary>
        /// Letters[i] stands for Flags[i], so both must keep the same order and length.
        /// </summary>
        private const string Letters = "RHSDANTPLCOIE";

        public static string ToAbbreviations(this FileAttributes attributes)
        {
            var text = new StringBuilder();
            for (int i = 0; i < Flags.Length; i++)
            {
                if ((attributes & Flags[i]) != 0)
                    text.Append(Letters[i]);
            }
            return text.ToString();
        }
    }
}
