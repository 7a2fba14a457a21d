using System.Collections.Generic;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// The entries an undo step replaced (a rename or move gives an entry a new id), by account
    /// and old id, so that the steps after it act on the new entries.
    /// </summary>
    public class CloudEntryReplaceList
    {
        readonly Dictionary<string, ICloudEntry> _replaced = new Dictionary<string, ICloudEntry>();

        static string Key(string pickerAuthId, string entryId)
        {
            return pickerAuthId + "|" + entryId;
        }

        public void Replace(string pickerAuthId, string oldEntryId, ICloudEntry newEntry)
        {
            _replaced[Key(pickerAuthId, oldEntryId)] = newEntry;
        }

        /// <summary>
        /// The entry that replaced the one of the id; null when none did.
        /// </summary>
        public ICloudEntry Find(string pickerAuthId, string entryId)
        {
            ICloudEntry entry;
            return _replaced.TryGetValue(Key(pickerAuthId, entryId), out entry) ? entry : null;
        }
    }
}
