/*
 * Represents one connected device as a top-level, read-only folder. LoadProperties reads the
 * device object's property values and then resolves a display name. It tries the manager's
 * friendly name first, then the original file name property, then the name property. If no parent
 * was supplied, it builds a root folder from the shell part of the id. IsDeviceTopFolder
 * recognises the ids that the root folder's List creates.
 */
using System;
using System.Runtime.InteropServices;

using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    class LocalPortableDeviceTopFolder : LocalPortableDeviceVirtualFolder
    {
        public LocalPortableDeviceTopFolder(string id, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service)
            : base(id, parentFolder, service)
        {
        }

        protected override void LoadProperties()
        {
            // Obtain the device friendly name for better user experience
            try
            {
                IPortableDeviceContent content;
                _portableDevice.Content(out content);
                IPortableDeviceProperties properties;
                content.Properties(out properties);
                IPortableDeviceValues propertyValues;
                // propertyValues is used only by the name fallbacks further down.
                properties.GetValues(LocalPortableDeviceEntry.InternalObjectId(_id), null, out propertyValues);

                uint pNameLength = 0;
                // The first call passes a null buffer, so only the required length comes back in
                // pNameLength.
                try
                {
                    _service.PortableManager.GetDeviceFriendlyName(
                        LocalPortableDeviceEntry.InternalDeviceId(_id), null, ref pNameLength);
                }
                catch (Exception e)
                {
                    if (e is COMException)
                    {
                        // This one COM error code is treated as "no friendly name": the length and
                        // name are cleared so the property fallbacks run. Every other error is
                        // rethrown to the outer catch.
                        if ((e as COMException).ErrorCode == unchecked((int)0x8007000D))
                        {
                            pNameLength = 0;
                            _name = string.Empty;
                        }
                        else
                        {
                            throw e;
                        }
                    }
                    else
                    {
                        throw e;
                    }
                }

                if (pNameLength > 0)
                {
                    // The buffer holds UTF-16 code units. Zero units are dropped, so a buffer of
                    // "Phone" plus a terminator yields "Phone".
                    ushort[] pName = new ushort[pNameLength];
                    _service.PortableManager.GetDeviceFriendlyName(LocalPortableDeviceEntry.InternalDeviceId(_id), pName, ref pNameLength);
                    string friendlyName = string.Empty;
                    foreach (var c in pName)
                    {
                        if (c != 0)
                        {
                            friendlyName += Convert.ToChar(c);
                        }
                    }

                    _name = friendlyName;
                }

                // The fallback order is friendly name, then original file name, then the plain
                // name. A later source is read only while _name is still null or empty.
                if (string.IsNullOrEmpty(_name))
                {
                    // Try to load
                    // WPD_OBJECT_ORIGINAL_FILE_NAME
                    var originalFileNameProperty = new OriginalFileNameProperty(propertyValues);
                    _name = originalFileNameProperty.Value;
                    if (string.IsNullOrEmpty(_name))
                    {
                        var nameProperty = new NameProperty(propertyValues);
                        _name = nameProperty.Value;
                    }
                }

                // Example: shell id part "S" gives parent id "S>DEVICEROOT", which matches the id
                // form that the shell-item constructor of the virtual folder produces.
                if (_parent == null)
                {
                    var parentId = string.Format("{0}>{1}", LocalPortableDeviceEntry.InternalShellItemId(_id),
                        RootFolderIdName);
                    _parent = new LocalPortableDeviceRootFolder(parentId, null, _service);
                }
            }
            catch (Exception e)
            {
                // COM errors go to HandleCOMException first. The exception is then rethrown either
                // way.
                if (e is COMException)
                {
                    LocalPortableDeviceAPI.HandleCOMException(e as COMException);
                }

                throw e;
            }
        }

        /// <summary>
        /// Example: "S\D&gt;D&lt;DEVICE" splits into two parts, and the second is "DEVICE", so the
        /// result is true. An id with any other '&lt;' produces more parts and returns false.
        /// </summary>
        public static bool IsDeviceTopFolder(string id)
        {
            var ss = id.Split('<');
            if (ss.Length == 2 && ss[1].Equals("DEVICE"))
            {
                return true;
            }

            return false;
        }
    }
}
