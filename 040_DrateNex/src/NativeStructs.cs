/*
 * Declares opaque, fixed-size value types that stand in for native C++ classes, so managed code
 * can allocate, embed or point to them with the right byte size. None exposes members. Each
 * reserves its whole block through StructLayout Size and holds one private field whose type sets
 * the alignment. Changing a Size changes how many bytes managed code reserves for the matching
 * native object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DrateNex
{
	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8064)]
	internal struct WzCloudItem3
	{
		/// <summary>
		/// The only declared field takes the first 8 bytes and gives 8-byte alignment. Size
		/// reserves the other 8056 of the 8064 bytes. UnsafeValueType marks the struct as holding a
		/// buffer that could be overrun.
		/// </summary>
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 10064)]
	internal struct WzCloudItem4
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16128)]
	internal struct WzCloudMoveCopyItem
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 22192)]
	internal struct WzCloudMoveCopyItem2
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8152)]
	internal struct WzCloudRenameItem
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 11184)]
	internal struct WzCloudRenameItem2
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4120)]
	internal struct WzCloudSvcProvider
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4120)]
	internal struct WzInstantMessagingSvcProvider
	{
		private long alignment;
	}

	/// <summary>
	/// This type has no UnsafeValueType, and its Size equals the one long field, so it is exactly 8
	/// bytes with no reserved tail.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct WzNotificationCallback
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4120)]
	internal struct WzNotificationSvcProvider
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4112)]
	internal struct WzPickerExtensionOptions
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 2108)]
	internal struct WzProfile2
	{
		/// <summary>
		/// An int field gives 4-byte alignment, which this 2108-byte size needs: 2108 divides by 4
		/// (527) but not by 8.
		/// </summary>
		private int alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4120)]
	internal struct WzRecipientsSvcProvider
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 1232)]
	internal struct WzSharedURI
	{
		private int alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 3232)]
	internal struct WzSharedURI2
	{
		private int alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4120)]
	internal struct WzSocialMediaSvcProvider
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4120)]
	internal struct ElviNixProviderBase
	{
		private long alignment;
	}

	[UnsafeValueType]
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 4136)]
	internal struct WzTransformSvcProvider
	{
		private long alignment;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct EldaRexCallback
	{
		private long alignment;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct EldaRexCloudCallback
	{
		private long alignment;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	internal struct EldaRexCloudCallback2
	{
		private long alignment;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	internal struct EldaRexCloudCallback3
	{
		/// <summary>
		/// Size 48 leaves 40 bytes after the long field. Like the other callback types, it has no
		/// UnsafeValueType.
		/// </summary>
		private long alignment;
	}
}
