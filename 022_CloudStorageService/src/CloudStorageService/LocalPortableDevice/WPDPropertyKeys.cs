/*
 * Defines the WPD keys as _tagpropertykey values, each built by Key from a format GUID and a
 * property id, together with the content-type enum and a PROPVARIANT layout for interop. Keys are
 * grouped under five shared GUIDs, and the default-resource key uses its own. CreateFolder in the
 * folder class passes WPD_OBJECT_PARENT_ID, WPD_OBJECT_NAME, WPD_OBJECT_ORIGINAL_FILE_NAME,
 * WPD_OBJECT_CONTENT_TYPE and WPD_OBJECT_FORMAT by ref to SetStringValue and SetGuidValue.
 */
using System;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    /// <summary>
    /// The WPD property, command and option keys the service reads and sets (PortableDevice.h).
    /// Fields, not read-only: the interop calls take them by reference.
    /// </summary>
    internal static class WPDPropertyKeys
    {
        /// <summary>
        /// A key is identified by its GUID and pid together, so the same pid under two GUIDs names
        /// two different keys.
        /// </summary>
        static readonly Guid ObjectProperties = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
        static readonly Guid StorageProperties = new Guid("01A3057A-74D6-4E80-BEA7-DC4C212CE50A");
        static readonly Guid ObjectManagement = new Guid("EF1E43DD-A9ED-4341-8BCC-186192AEA089");
        static readonly Guid PropertyAttributes = new Guid("AB7943D8-6332-445F-A00D-8D5EF1E96F37");
        static readonly Guid ObjectPropertiesBulk = new Guid("11C824DD-04CD-4E4E-8C7B-F6EFB794D84E");

        /// <summary>
        /// Every key below is built through this helper.
        /// </summary>
        static _tagpropertykey Key(Guid fmtid, uint pid)
        {
            return new _tagpropertykey { fmtid = fmtid, pid = pid };
        }

        /// <summary>
        /// Object properties under one GUID. The pids are not contiguous (8, 10 and 13 to 17 are
        /// absent), so each pid stands on its own and is not part of a sequence.
        /// </summary>
        public static _tagpropertykey WPD_OBJECT_ID = Key(ObjectProperties, 2);
        public static _tagpropertykey WPD_OBJECT_PARENT_ID = Key(ObjectProperties, 3);
        public static _tagpropertykey WPD_OBJECT_NAME = Key(ObjectProperties, 4);
        public static _tagpropertykey WPD_OBJECT_PERSISTENT_UNIQUE_ID = Key(ObjectProperties, 5);
        public static _tagpropertykey WPD_OBJECT_FORMAT = Key(ObjectProperties, 6);
        public static _tagpropertykey WPD_OBJECT_CONTENT_TYPE = Key(ObjectProperties, 7);
        public static _tagpropertykey WPD_OBJECT_ISHIDDEN = Key(ObjectProperties, 9);
        public static _tagpropertykey WPD_OBJECT_SIZE = Key(ObjectProperties, 11);
        public static _tagpropertykey WPD_OBJECT_ORIGINAL_FILE_NAME = Key(ObjectProperties, 12);
        public static _tagpropertykey WPD_OBJECT_DATE_CREATED = Key(ObjectProperties, 18);
        public static _tagpropertykey WPD_OBJECT_DATE_MODIFIED = Key(ObjectProperties, 19);
        public static _tagpropertykey WPD_OBJECT_DATE_AUTHORED = Key(ObjectProperties, 20);
        public static _tagpropertykey WPD_OBJECT_CAN_DELETE = Key(ObjectProperties, 26);

        /// <summary>
        /// Storage properties under their own GUID.
        /// </summary>
        public static _tagpropertykey WPD_STORAGE_FILE_SYSTEM_TYPE = Key(StorageProperties, 3);
        public static _tagpropertykey WPD_STORAGE_CAPACITY = Key(StorageProperties, 4);
        public static _tagpropertykey WPD_STORAGE_FREE_SPACE_IN_BYTES = Key(StorageProperties, 5);
        public static _tagpropertykey WPD_STORAGE_MAX_OBJECT_SIZE = Key(StorageProperties, 9);

        /// <summary>
        /// The commands and the recursive-delete option share the object-management GUID.
        /// </summary>
        public static _tagpropertykey WPD_COMMAND_OBJECT_MANAGEMENT_CREATE_OBJECT_WITH_PROPERTIES_AND_DATA = Key(ObjectManagement, 3);
        public static _tagpropertykey WPD_COMMAND_OBJECT_MANAGEMENT_DELETE_OBJECTS = Key(ObjectManagement, 7);
        public static _tagpropertykey WPD_COMMAND_OBJECT_MANAGEMENT_MOVE_OBJECTS = Key(ObjectManagement, 8);
        public static _tagpropertykey WPD_COMMAND_OBJECT_MANAGEMENT_COPY_OBJECTS = Key(ObjectManagement, 9);
        public static _tagpropertykey WPD_OPTION_OBJECT_MANAGEMENT_RECURSIVE_DELETE_SUPPORTED = Key(ObjectManagement, 5001);

        public static _tagpropertykey WPD_PROPERTY_ATTRIBUTE_CAN_WRITE = Key(PropertyAttributes, 4);
        public static _tagpropertykey WPD_PROPERTY_OBJECT_PROPERTIES_BULK_PARENT_OBJECT_ID = Key(ObjectPropertiesBulk, 1003);

        /// <summary>
        /// The default-resource key has its own GUID and pid 0.
        /// </summary>
        public static _tagpropertykey WPD_RESOURCE_DEFAULT = Key(new Guid("E81E79BE-34F0-41BF-B53F-F1A06AE87842"), 0);
    }

    /// <summary>
    /// The kinds of WPD objects, by their content-type GUIDs (see ContentTypeProperty).
    /// </summary>
    internal static class WPDEnumerators
    {
        public enum ContentType
        {
            /// <summary>
            /// Members number from 0 in order, so Unknown is also default(ContentType), and
            /// inserting a member shifts the values of every member after it.
            /// </summary>
            Unknown,
            FunctionalObject,
            Folder,
            Image,
            Document,
            Contact,
            ContactGroup,
            Audio,
            Video,
            Television,
            Playlist,
            MixedContentAlbum,
            AudioAlbum,
            ImageAlbum,
            VideoAlbum,
            Memo,
            Email,
            Appointment,
            Task,
            Program,
            GenericFile,
            Calendar,
            GenericMessage,
            NetworkAssociation,
            Certificate,
            WirelessProfile,
            MediaCast,
            Section,
            Unspecified,
            All,
        }
    }

    /// <summary>
    /// A PROPVARIANT holding a pointer (VT_LPWSTR here), laid out like tag_inner_PROPVARIANT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PropVariant
    {
        /// <summary>
        /// On 64-bit, variantType is at offset 0, the three reserved shorts at 2, 4 and 6,
        /// pointerValue at 8 and reserved4 at 16, giving 24 bytes with padding; on 32-bit the
        /// pointer takes 4 bytes and the struct 16.
        /// </summary>
        public short variantType;
        public short reserved1;
        public short reserved2;
        public short reserved3;
        public IntPtr pointerValue;
        public int reserved4;
    }
}
