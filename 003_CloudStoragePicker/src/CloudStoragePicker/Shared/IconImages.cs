using System.Drawing;

namespace CloudStoragePicker
{
    /// <summary>
    /// The icons the picker's entries and the panes draw. An instance is handed to the entries a
    /// pane makes; the pin icons are the providers' own.
    /// </summary>
    public class IconImages
    {
        /// <summary>
        /// The icon of a pin to a place of the provider (its picker creator's icon; the
        /// application icon for an unknown provider).
        /// </summary>
        public static Icon GetPinnedIconFromPickerId(int pickerCreatorId)
        {
            var creator = PickerManager.Instance.GetPickerCreator(pickerCreatorId);
            return creator != null && creator.Icon != null ? creator.Icon : SystemIcons.Application;
        }
    }
}
