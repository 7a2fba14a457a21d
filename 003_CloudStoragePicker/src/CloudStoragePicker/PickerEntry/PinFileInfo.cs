using System;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// A file or folder the user pinned: the entry's id, name and path, and the account it
    /// belongs to (provider id, account id and nickname); a zip item is a member of an archive.
    /// </summary>
    public class PinFileInfo
    {
        public PinFileInfo(string name, int pickerCreatorId, string pickerAuthId, string authNickName, string entryId, string fullPath, bool isFile, bool isZipItem = false)
        {
            Name = name;
            PickerCreatorId = pickerCreatorId;
            PickerAuthId = pickerAuthId;
            AuthNickName = authNickName;
            EntryId = entryId;
            FullPath = fullPath;
            IsFile = isFile;
            IsZipItem = isZipItem;
        }

        public string Name { get; set; }

        public int PickerCreatorId { get; set; }

        public string PickerAuthId { get; set; }

        public string AuthNickName { get; set; }

        public string EntryId { get; set; }

        public string FullPath { get; set; }

        /// <summary>
        /// FullPath under the name the panes read it by; for a member of an archive, the
        /// archive's path, "||" and the path inside it.
        /// </summary>
        public string ParsePath { get { return FullPath; } set { FullPath = value; } }

        /// <summary>
        /// The pin's key under PinManager's key.
        /// </summary>
        internal string Key { get; set; }

        public bool IsFile { get; set; }

        public bool IsZipItem { get; set; }

        /// <summary>
        /// A pin kept with its provider's id only (before accounts had ids) gets the provider's
        /// account; false where there is none to be had.
        /// </summary>
        public bool TransformLegacyData(IntPtr owner)
        {
            if (!string.IsNullOrEmpty(PickerAuthId))
                return true;
            string authId, nickName;
            if (!PickerManager.Instance.GetPickerInfoForCompatibility(PickerCreatorId, owner, false, out authId, out nickName))
                return false;
            PickerAuthId = authId;
            AuthNickName = nickName;
            PinManager.Update(this);
            return true;
        }
    }
}
