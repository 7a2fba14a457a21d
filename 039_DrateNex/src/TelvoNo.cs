/*
 * Declares fixed-size value types that give managed code a byte-exact footprint for native C++
 * objects. Each struct has one private field and takes its full size from the StructLayout Size,
 * so the runtime reserves that many bytes while only the first field is named. None of them
 * declares members, so their bytes cannot be reached through named members.
 */
namespace DrateNex
{
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct WXFUploadList2
    {
        /// <summary>
        /// The 8-byte long fills the whole declared Size, so this struct and the two after it hold
        /// one 8-byte value with no padding.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct WXFUploadList3
    {
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct WXFUploadList4
    {
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=3484)]
    [UnsafeValueType, NativeCppClass]
    internal struct WzCloudItem
    {
        /// <summary>
        /// 3484 bytes is a multiple of 4 but not of 8, matching this int field's 4-byte alignment;
        /// the remaining 3480 bytes are unnamed.
        /// </summary>
        private int value;
    }

    [StructLayout(LayoutKind.Sequential, Size=7032)]
    [UnsafeValueType, NativeCppClass]
    internal struct WzCloudItem2
    {
        /// <summary>
        /// 7032 bytes is 879 eight-byte slots, so the long field's alignment divides the size
        /// evenly.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x1f80)]
    [UnsafeValueType, NativeCppClass]
    internal struct WzCloudItem3
    {
        /// <summary>
        /// 0x1f80 is 8064 bytes; the long covers only the first 8.
        /// </summary>
        private long value;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x2750), NativeCppClass]
    internal struct WzCloudItem4
    {
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x3f00)]
    [UnsafeValueType, NativeCppClass]
    internal struct WzCloudMoveCopyItem
    {
        /// <summary>
        /// 0x3f00 is 16128 bytes.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x56b0)]
    [NativeCppClass, UnsafeValueType]
    internal struct WzCloudMoveCopyItem2
    {
        /// <summary>
        /// 0x56b0 is 22192 bytes, the largest size in this file.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x1fd8)]
    [NativeCppClass, UnsafeValueType]
    internal struct WzCloudRenameItem
    {
        /// <summary>
        /// 0x1fd8 is 8152 bytes, while WzCloudRenameItem2 below is 0x2bb0, 11184 bytes.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x2bb0)]
    [UnsafeValueType, NativeCppClass]
    internal struct WzCloudRenameItem2
    {
        private long value;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x1018)]
    [UnsafeValueType]
    internal struct WzCloudSvcProvider
    {
        /// <summary>
        /// 0x1018 is 4120 bytes; five more provider structs below share this size, and
        /// WzTransformSvcProvider is 16 bytes larger.
        /// </summary>
        private long value;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1018), NativeCppClass]
    internal struct WzInstantMessagingSvcProvider
    {
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct WzNotificationCallback
    {
        /// <summary>
        /// Size 8 equals the long field, so there is no padding.
        /// </summary>
        private long value;
    }

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1018)]
    internal struct WzNotificationSvcProvider
    {
        private long value;
    }

    [UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x1010)]
    internal struct WzPickerExtensionOptions
    {
        /// <summary>
        /// 0x1010 is 4112 bytes, 8 fewer than the 0x1018 provider structs.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x83c)]
    [NativeCppClass, UnsafeValueType]
    internal struct WzProfile2
    {
        /// <summary>
        /// 0x83c is 2108 bytes, a multiple of 4 but not of 8, so it fits the 4-byte int field.
        /// </summary>
        private int value;
    }

    [UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1018), NativeCppClass]
    internal struct WzRecipientsSvcProvider
    {
        private long value;
    }

    [UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x4d0)]
    internal struct WzSharedURI
    {
        /// <summary>
        /// 0x4d0 is 1232 bytes, and WzSharedURI2 below is 0xca0, 3232 bytes.
        /// </summary>
        private int value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0xca0), UnsafeValueType, NativeCppClass]
    internal struct WzSharedURI2
    {
        private int value;
    }

    [NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x1018)]
    internal struct WzSocialMediaSvcProvider
    {
        private long value;
    }

    [UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x1018)]
    internal struct ElviNixProviderBase
    {
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x1028), UnsafeValueType, NativeCppClass]
    internal struct WzTransformSvcProvider
    {
        /// <summary>
        /// 0x1028 is 4136 bytes.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
    internal struct EldaRexCallback
    {
        private long value;
    }

    /// <summary>
    /// 0x10 is 16 bytes, twice the 8-byte EldaRexCallback.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=0x10)]
    internal struct EldaRexCloudCallback
    {
        private long value;
    }

    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=40)]
    internal struct EldaRexCloudCallback2
    {
        /// <summary>
        /// 40 bytes is five 8-byte slots, of which the long names only the first.
        /// </summary>
        private long value;
    }

    [StructLayout(LayoutKind.Sequential, Size=0x30), NativeCppClass]
    internal struct EldaRexCloudCallback3
    {
        /// <summary>
        /// 0x30 is 48 bytes, six 8-byte slots.
        /// </summary>
        private long value;
    }
}
