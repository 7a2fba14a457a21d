using System.Linq;

namespace CloudStoragePicker
{
    public abstract partial class PickerCreator
    {
        /// <summary>
        /// The kind of storage the provider's pickers show (its first account's; a cloud when it
        /// has none yet).
        /// </summary>
        public virtual PickerType PickerType
        {
            get
            {
                var picker = GetPickers().FirstOrDefault();
                return picker == null ? PickerType.Cloud : picker.Type;
            }
        }
    }
}
