using CloudStoragePicker.PickerEntry;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PinManager
    {
        /// <summary>
        /// Adds the pin after the others (a subkey numbered one past the highest) and returns it
        /// with its key; an entry of the same account and id pinned already is returned as it is.
        /// </summary>
        public static PinFileInfo PinFile(PinFileInfo pinInfo)
        {
            int next = 0;
            foreach (var pinned in GetPinnedInfos())
            {
                if (pinned.PickerAuthId == pinInfo.PickerAuthId && pinned.EntryId == pinInfo.EntryId)
                    return pinned;
                int number;
                if (int.TryParse(pinned.Key, out number) && number >= next)
                    next = number + 1;
            }
            pinInfo.Key = next.ToString();
            using (var key = Registry.CurrentUser.CreateSubKey(PinsKey + "\\" + pinInfo.Key))
            {
                key.SetValue("Name", pinInfo.Name ?? string.Empty);
                key.SetValue("PickerCreatorId", pinInfo.PickerCreatorId, RegistryValueKind.DWord);
                key.SetValue("PickerAuthId", pinInfo.PickerAuthId ?? string.Empty);
                key.SetValue("AuthNickName", pinInfo.AuthNickName ?? string.Empty);
                key.SetValue("EntryId", pinInfo.EntryId ?? string.Empty);
                key.SetValue("ParsePath", pinInfo.ParsePath ?? string.Empty);
                key.SetValue("IsFile", pinInfo.IsFile ? 1 : 0, RegistryValueKind.DWord);
            }
            return pinInfo;
        }
    }
}
