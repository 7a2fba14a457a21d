using CloudStorageService;
using CloudStoragePicker.PickerEntry;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PinManager
    {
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
