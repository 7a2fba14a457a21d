/*
 * A synthetic top-level folder for accounts with several devices: it has a fixed id, no device and
 * no capabilities, and it starts loaded. Listing asks each device for its root item in parallel
 * and returns one device folder per device once all have answered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.NASCloud
{
    /// <summary>
    /// meta folder corresponding to a multi-device (nas cloud) account.
    /// </summary>
    internal class NASCloudMultiDeviceRootFolder : NASCloudFolder
    {
        /// <summary>
        /// Has no '&gt;' suffix, so ItemId returns it whole.
        /// </summary>
        public static string MultiDeviceRootId = "MultiDeviceRoot";

        public NASCloudMultiDeviceRootFolder(NASCloudService service) : base(null, null, null, service)
        {
            _id = MultiDeviceRootId;
            _loaded = true;
        }

        public override EntryCapability Capability
        {
            get { return EntryCapability.NA; }
        }

        public override SearchCapability SearchCapability
        {
            get { return SearchCapability.Recursive | SearchCapability.Name; }
        }

        /// <summary>
        /// Lists devices folders in its children.
        /// </summary>
        public override Task<ICloudEntry[]> List(CancellationToken cancellationToken = default)
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS((tcs) =>
            {
                List<ICloudEntry> devicesFolders = new List<ICloudEntry>();

                // Each device must have its own device folder.
                foreach (var device in _service.Devices)
                {
                    // The requests run concurrently, so the list is guarded by a lock and
                    // completed by whichever callback brings the count up to the device count;
                    // folders appear in completion order, not device order.
                    NASCloudAPI.GetItemInfo(_service, device.netWork.proxyURL, "root", cancellationToken)
                    .ContinueWithTCS(tcs: tcs, (item) =>
                    {
                        lock (devicesFolders)
                        {
                            devicesFolders.Add(new NASCloudDeviceFolder(item, this, device, _service));
                            if (devicesFolders.Count == _service.Devices.Length)
                            {
                                tcs.TrySetResult(devicesFolders.ToArray());
                            }
                        }
                    });

                }
            });
        }
    }
}
