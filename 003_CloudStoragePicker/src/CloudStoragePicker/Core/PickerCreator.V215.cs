using System.Linq;

namespace CloudStoragePicker
{
    public abstract partial class PickerCreator
    {
        public ulong Caps
        {
            get { return _caps; }
        }

        /// <summary>
        /// Whether the provider keeps more than one account (each account has its own key).
        /// </summary>
        public virtual bool SupportMultiAccount
        {
            get { return true; }
        }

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
