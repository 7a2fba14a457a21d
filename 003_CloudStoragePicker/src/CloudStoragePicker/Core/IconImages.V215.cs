using System.Drawing;

namespace CloudStoragePicker
{
    public partial class IconImages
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
