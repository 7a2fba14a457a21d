using System.Linq;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PinManager
    {
        /// <summary>
        /// Pins the file or folder after the last pin; an entry of the account pinned already
        /// stays pinned once.
        /// </summary>
        public static void PinFile(PinFileInfo pinInfo)
        {
            var pins = GetPinnedInfos();
            if (pins.Any(pin => pin.EntryId == pinInfo.EntryId && pin.PickerAuthId == pinInfo.PickerAuthId))
                return;
            int last = pins.Select(pin => { int n; return int.TryParse(pin.Key, out n) ? n : 0; }).DefaultIfEmpty(0).Max();
            pinInfo.Key = (last + 1).ToString();
            using (var key = Registry.CurrentUser.CreateSubKey(PinsKey + "\\" + pinInfo.Key))
            {
                key.SetValue("Name", pinInfo.Name ?? string.Empty);
                key.SetValue("PickerCreatorId", pinInfo.PickerCreatorId, RegistryValueKind.DWord);
                key.SetValue("PickerAuthId", pinInfo.PickerAuthId ?? string.Empty);
                key.SetValue("AuthNickName", pinInfo.AuthNickName ?? string.Empty);
                key.SetValue("EntryId", pinInfo.EntryId ?? string.Empty);
                key.SetValue("ParsePath", pinInfo.FullPath ?? string.Empty);
                key.SetValue("IsFile", pinInfo.IsFile ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// After the pinned folder of the id opened, its pin (the one being opened) takes the
        /// folder's name and path as the place tells them now.
        /// </summary>
        public static void LoadAndUpdatePinEntriesInfo(Picker picker, string entryId)
        {
            PinFileInfo pin = CurrentSelectItem;
            if (pin == null || pin.EntryId != entryId || string.IsNullOrEmpty(pin.Key))
                return;
            ICloudFolder folder = picker.ServiceInternal.GetFolderById(entryId, pin.Name);
            if (folder == null)
                return;
            IPickerFolder pickerFolder = picker.CreatePickerFolder(folder, null, null);
            pin.Name = pickerFolder.DisplayName;
            pin.FullPath = pickerFolder.FullPath;
            using (var key = Registry.CurrentUser.CreateSubKey(PinsKey + "\\" + pin.Key))
            {
                key.SetValue("Name", pin.Name ?? string.Empty);
                key.SetValue("ParsePath", pin.FullPath ?? string.Empty);
            }
        }
    }
}
