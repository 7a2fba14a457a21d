/*
 * Extension methods that unwrap an array of WpfCloudEntry objects into the IPickerEntry array they
 * hold, then pass that array on to the recycle-bin or delete operations.
 */
using System;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    public static class WpfCloudEntryExtension
    {
        /// <summary>
        /// The result has the same length and order as the input. A null element throws
        /// ArgumentException before anything is passed on, so neither operation starts on a partly
        /// filled array.
        /// </summary>
        public static IPickerEntry[] GetPickerEntryArray(this WpfCloudEntry[] wpfCloudEntries)
        {
            IPickerEntry[] entries = new IPickerEntry[wpfCloudEntries.Length];
            for (int i = 0; i < entries.Length; i++)
                if (wpfCloudEntries[i] != null)
                    entries[i] = wpfCloudEntries[i].Entry;
                else
                    throw new ArgumentException();
            return entries;
        }

        /// <summary>
        /// The owner handle and deleteFiles, which defaults to true, are forwarded unchanged.
        /// </summary>
        public static Task MoveEntriesToRecycleBin(this WpfCloudEntry[] wpfCloudEntries, IntPtr owner, bool deleteFiles = true)
        {
            return wpfCloudEntries.GetPickerEntryArray().MoveEntriesToRecycleBin(owner, deleteFiles);
        }

        public static Task Delete(this WpfCloudEntry[] wpfCloudEntries)
        {
            return wpfCloudEntries.GetPickerEntryArray().Delete();
        }
    }
}
