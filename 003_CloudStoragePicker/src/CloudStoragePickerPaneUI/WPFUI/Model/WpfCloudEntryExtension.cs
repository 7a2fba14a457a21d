/*
 * Extension methods that unwrap an array of WpfCloudEntry wrappers into their IPickerEntry objects
 * and pass them to the IPickerEntry array extensions of the same names for recycle-bin moves and
 * deletions.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.WPFUI.Model {
    public static class WpfCloudEntryExtension {
        /// <summary>
        /// Builds a same-length array in index order; a single null element aborts the conversion
        /// with ArgumentException, so callers never get a partly filled result.
        /// </summary>
        public static IPickerEntry[] GetPickerEntryArray(this WpfCloudEntry[] wpfCloudEntries) {
            var result = new IPickerEntry[wpfCloudEntries.Length];
            for (int index = 0; index < result.Length; index++) {
                if (wpfCloudEntries[index] != null) {
                    result[index] = wpfCloudEntries[index].Entry;
                } else {
                    throw new ArgumentException();
                }
            }
            return result;
        }

        public static Task MoveEntriesToRecycleBin(this WpfCloudEntry[] wpfCloudEntries, IntPtr owner, bool deleteFiles = true) {
            return wpfCloudEntries.GetPickerEntryArray().MoveEntriesToRecycleBin(owner, deleteFiles);
        }

        public static Task Delete(this WpfCloudEntry[] wpfCloudEntries) {
            return wpfCloudEntries.GetPickerEntryArray().Delete();
        }
    }
}
