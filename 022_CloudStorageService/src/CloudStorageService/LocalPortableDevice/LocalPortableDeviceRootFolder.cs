/*
 * Lists the connected portable devices as the children of a device root folder. List refreshes the
 * manager's device list and calls GetDevices twice, first to learn the count and then to fill the
 * IDs. It drops devices that report mass storage and wraps each remaining ID in a
 * LocalPortableDeviceTopFolder whose id embeds this root's shell item id. A root built from an id
 * string is marked loaded with the fixed root name, so Load has nothing to fetch and completes at
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    class LocalPortableDeviceRootFolder : LocalPortableDeviceVirtualFolder
    {
        public LocalPortableDeviceRootFolder(ShellAPI.IShellItem item, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service)
            : base(item, parentFolder, service)
        {
        }

        /// <summary>
        /// Used when a top folder rebuilds its parent from an id. Setting _loaded and the fixed
        /// RootFolderIdName name here means no property load is needed for the root.
        /// </summary>
        public LocalPortableDeviceRootFolder(string id, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service)
            : base(id, parentFolder, service)
        {
            _name = RootFolderIdName;
            _loaded = true;
        }

        public override Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            // All device manager calls run inside the task from StartNewTaskOnlyInSTA, and the
            // caller awaits the resulting array.
            return Task<ICloudEntry[]>.Factory.StartNewTaskOnlyInSTA(() =>
            {
                uint pDevicesCount = 0;
                // Call first time to obtain the count of our device pointer array
                _service.PortableManager.RefreshDeviceList();
                _service.PortableManager.GetDevices(null, ref pDevicesCount);

                List<LocalPortableDeviceTopFolder> pPortableDevices = new List<LocalPortableDeviceTopFolder>();
                

                // With no devices the second call is skipped and an empty array is returned.
                if (pDevicesCount > 0)
                {
                    // Make array to contain the device information
                    var pPnPDeviceIDs = new string[pDevicesCount];
                    var pwcFriendlyName = string.Empty;
                    // Call second time to fill the buffer with device information
                    _service.PortableManager.GetDevices(pPnPDeviceIDs, ref pDevicesCount);

                    // The bound is the count as updated by the second GetDevices call, so unfilled
                    // slots are not read. Null or empty IDs are skipped.
                    for (var i = 0; i < pDevicesCount; i++) // Each local device
                    {
                        // Obtain the device identifier of the local device
                        var id = pPnPDeviceIDs[i];
                        if (string.IsNullOrEmpty(id)) continue;

                        // Check if this device is USB Mass Storage, exclude them
                        uint bufLength = 10;
                        uint pnBytesReturned = 0;
                        // Only byte 0 is read. It is zeroed first, so a device that writes nothing
                        // is treated as not mass storage and kept.
                        byte[] pbyIsMassStorage = new byte[bufLength];
                        pbyIsMassStorage[0] = 0;
                        try
                        {
                            _service.PortableManager.GetDeviceProperty(id,
                                PortableDeviceProperty.PORTABLE_DEVICE_IS_MASS_STORAGE,
                                ref pbyIsMassStorage[0],
                                ref bufLength,
                                ref pnBytesReturned);
                        }
                        catch (Exception e)
                        {
                            // A FileNotFoundException falls through to the check below, so the
                            // device is still listed. Any other exception skips this device.
                            if (!(e is FileNotFoundException))
                            {
                                continue;
                            }
                        }

                        if (pbyIsMassStorage[0] != 1)
                        {
                            // This device is not USB Mass Storage
                            var parentId = string.Format("{0}\\{1}", LocalPortableDeviceEntry.InternalShellItemId(_id), id);
                            // Example: a root shell id "S" and device id "D" give "S\D>D<DEVICE".
                            // The "<DEVICE" tail is what IsDeviceTopFolder matches.
                            pPortableDevices.Add(new LocalPortableDeviceTopFolder(
                                string.Format("{0}>{1}<{2}", parentId, id, "DEVICE"), this, _service));
                        }
                    }
                }

                return pPortableDevices.ToArray();
            });
        }

        public override Task Load()
        {
            // The root keeps no state beyond its id and name, so there is nothing to load.
            return Task.Factory.CompletedTask();
        }
    }
}
