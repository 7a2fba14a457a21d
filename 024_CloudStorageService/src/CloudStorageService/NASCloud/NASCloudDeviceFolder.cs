/*
 * Device folders are NASCloudFolder subclasses; when one is built from an item, its id ends in
 * ">device" rather than ">item", and ItemId still strips that suffix.
 */
namespace CloudStorageService.NASCloud
{
    internal class NASCloudDeviceFolder : NASCloudFolder
    {
        public NASCloudDeviceFolder(Item item, NASCloudFolder parentFolder, Device device, NASCloudService service) : base(item, parentFolder, device, service) 
        {
            _id = item.id + ">device";
        }

        public NASCloudDeviceFolder(string id, string name, NASCloudFolder parentFolder, Device device, NASCloudService service) : base(id, name, parentFolder, device, service)
        {
        }
    }
}
