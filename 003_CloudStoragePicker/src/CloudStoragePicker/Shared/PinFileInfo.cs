using System;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// A file or folder pinned to the file pane's root page: where it is (provider, account, the
    /// entry's id and its path) and how it is named. Kept by PinManager.
    /// </summary>
    public partial class PinFileInfo
    {
        public string Name { get; internal set; }
        public int PickerCreatorId { get; internal set; }
        public string PickerAuthId { get; internal set; }
        public string AuthNickName { get; internal set; }
        public string EntryId { get; internal set; }

        /// <summary>
        /// The pinned item's path; for a member of an archive, the archive's path, "||" and the
        /// path inside it.
        /// </summary>
        public string ParsePath { get; internal set; }

        public bool IsFile { get; internal set; }

        /// <summary>
        /// The pin's key under PinManager's key.
        /// </summary>
        internal string Key { get; set; }

        /// <summary>
        /// Pins kept before accounts had ids are given the provider's account (and kept so);
        /// false when the provider has no account.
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
