/*
 * Produces CloudMe pickers. The constructor fixes the name "CLOUDME", the CloudMe descriptions and
 * icon, and a false flag in the base. Create later builds a CloudMePicker from those stored fields
 * plus a per-picker registry key. Local-cache detection is handed to CloudMeLocalCache.
 */
using CloudStoragePicker;
using CloudStoragePicker.CloudMe;
using CloudStorageService.CloudMe;
using Microsoft.Win32;
using System.CodeDom.Compiler;

namespace CloudStoragePicker.CloudMe
{
    public class CloudMePickerCreator : PickerCreator
    {
        public CloudMePickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps) : base(authRootKey, id, "CLOUDME", maxIdLength, caps, Resources.CLOUDME_SHORT_DESC, Resources.CLOUDME_LONG_DESC, Resources.CLOUDME_ICO, false)
        {
        }

        protected override Picker Create(RegistryKey regKey)
        {
            return new CloudMePicker(_id, _name, _maxIdLength, _caps, _shortDesc, _longDesc, _icon, regKey);
        }

        public override bool DetectLocalCacheEnable()
        {
            return CloudMeLocalCache.DetectLocalCacheEnable();
        }
    }
}
