/*
 * Declares, for COM interop, the Windows Portable Devices interfaces, the two structs they pass by
 * value or by ref, and the creatable classes behind them. The interfaces chain together: the
 * manager lists device ids, and a device opened with one id hands out IPortableDeviceContent. From
 * the content object come the enumerator of child object ids, IPortableDeviceProperties for values
 * and IPortableDeviceResources for streams. Keys travel as _tagpropertykey, and values travel as
 * tag_inner_PROPVARIANT or through the typed setters and getters of IPortableDeviceValues. The
 * interfaces are IUnknown-based, so each method is reached by its slot position, and moving a
 * declaration makes a call land on a different native method.
 */
using System;
using System.Runtime.InteropServices;

// The Windows Portable Devices COM API (PortableDeviceApi.dll, PortableDeviceTypes.dll) in the
// form a type-library import gives it, with the array parameters the service passes. Each
// interface lists its methods in vtable order up to the last one called. Windows-only.
namespace PortableDeviceApiLib
{
    /// <summary>
    /// Mirrors the native PROPERTYKEY: fmtid names a property set and pid a property inside it, so
    /// a key is 16 + 4 = 20 bytes, and Pack = 4 keeps that size with no trailing padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    /// <summary>
    /// A PROPVARIANT: the type, three reserved words and the value (16 bytes on x86, 24 on x64).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tag_inner_PROPVARIANT
    {
        /// <summary>
        /// The header before value takes 2 + 1 + 1 + 4 = 8 bytes, so value starts at offset 8 on
        /// both platforms. value and value2 together cover the native value union: 4 + 4 = 8 bytes
        /// on x86, and on x64 8 + 4 bytes plus 4 of padding to reach 24, which is how a pointer or
        /// a 64-bit number fits.
        /// </summary>
        public ushort vt;
        public byte wReserved1;
        public byte wReserved2;
        public uint wReserved3;
        public IntPtr value;
        public int value2;
    }

    /// <summary>
    /// Declared with no methods, so through this binding the streams that
    /// CreateObjectWithPropertiesAndData and GetStream return can only be held, released or cast to
    /// another interface.
    /// </summary>
    [ComImport, Guid("0000000C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream
    {
    }

    [ComImport, Guid("A1567595-4C2F-4574-A6FA-ECEF917B9A40"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDeviceManager
    {
        /// <summary>
        /// pcPnPDeviceIDs goes in as the array length and comes back as the number of ids. With a
        /// null array the native call only reports the device count, so a caller sizes the array
        /// first and then calls again to fill it.
        /// </summary>
        void GetDevices([In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] pPnPDeviceIDs, ref uint pcPnPDeviceIDs);
        void RefreshDeviceList();
        /// <summary>
        /// The name comes back as UTF-16 code units in the ushort buffer, and the count is in
        /// characters with the terminating zero included, so building a string means dropping that
        /// last unit; description and manufacturer work the same way.
        /// </summary>
        void GetDeviceFriendlyName([MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID, [In, Out] ushort[] pDeviceFriendlyName, ref uint pcchDeviceFriendlyName);
        void GetDeviceDescription([MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID, [In, Out] ushort[] pDeviceDescription, ref uint pcchDeviceDescription);
        void GetDeviceManufacturer([MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID, [In, Out] ushort[] pDeviceManufacturer, ref uint pcchDeviceManufacturer);
        /// <summary>
        /// pData is a ref to the first byte of the caller's buffer, pcbData is its size in bytes,
        /// and pdwType receives the registry value type of the data.
        /// </summary>
        void GetDeviceProperty([MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID, [MarshalAs(UnmanagedType.LPWStr)] string pszDevicePropertyName, ref byte pData, ref uint pcbData, ref uint pdwType);
    }

    /// <summary>
    /// With CoClass, C# code can write new PortableDeviceManager(): the runtime creates
    /// PortableDeviceManagerClass by its CLSID and returns it through this interface, whose Guid is
    /// that of IPortableDeviceManager.
    /// </summary>
    [ComImport, Guid("A1567595-4C2F-4574-A6FA-ECEF917B9A40"), CoClass(typeof(PortableDeviceManagerClass))]
    public interface PortableDeviceManager : IPortableDeviceManager
    {
    }

    [ComImport, Guid("0AF10CEC-2ECD-4B92-9581-34F6AE0637F3"), ClassInterface(ClassInterfaceType.None)]
    public class PortableDeviceManagerClass
    {
    }

    [ComImport, Guid("625E2DF8-6392-4CF0-9AD1-3CFA5F17775C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDevice
    {
        /// <summary>
        /// Open has to succeed before Content or Capabilities is used; pClientInfo is a values
        /// object describing the calling application.
        /// </summary>
        void Open([MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID, IPortableDeviceValues pClientInfo);
        void SendCommand(uint dwFlags, IPortableDeviceValues pParameters, out IPortableDeviceValues ppResults);
        void Content(out IPortableDeviceContent ppContent);
        void Capabilities(out IPortableDeviceCapabilities ppCapabilities);
        void Cancel();
        void Close();
    }

    [ComImport, Guid("625E2DF8-6392-4CF0-9AD1-3CFA5F17775C"), CoClass(typeof(PortableDeviceClass))]
    public interface PortableDevice : IPortableDevice
    {
    }

    [ComImport, Guid("728A21C5-3D9E-48D7-9810-864848F0F404"), ClassInterface(ClassInterfaceType.None)]
    public class PortableDeviceClass
    {
    }

    /// <summary>
    /// With PreserveSig the HRESULT is returned instead of thrown. 0 (S_OK) means an id was
    /// fetched, and 1 (S_FALSE) means the enumeration is done, with pcFetched 0 and no id; a
    /// negative value is a failure.
    /// </summary>
    [ComImport, Guid("10ECE955-CF41-4728-BFA0-41EEDF1BBF19"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumPortableDeviceObjectIDs
    {
        /// <summary>Fetches one id at a time: cObjects is 1.</summary>
        [PreserveSig]
        int Next(uint cObjects, [MarshalAs(UnmanagedType.LPWStr)] out string pObjIDs, ref uint pcFetched);
    }

    [ComImport, Guid("6A96ED84-7C73-4480-9938-BF5AF477D426"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDeviceContent
    {
        void EnumObjects(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppenum);
        void Properties(out IPortableDeviceProperties ppProperties);
        void Transfer(out IPortableDeviceResources ppResources);
        void CreateObjectWithPropertiesOnly(IPortableDeviceValues pValues, [MarshalAs(UnmanagedType.LPWStr)] ref string ppszObjectID);
        /// <summary>
        /// Besides the stream to write the data into, the call returns pdwOptimalWriteBufferSize,
        /// the chunk size to write in; the object exists only once its data has been written and
        /// the stream committed.
        /// </summary>
        void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, [MarshalAs(UnmanagedType.LPWStr)] ref string ppszCookie);
        void Delete(uint dwOptions, IPortableDevicePropVariantCollection pObjectIDs, ref IPortableDevicePropVariantCollection ppResults);
        void GetObjectIDsFromPersistentUniqueIDs(IPortableDevicePropVariantCollection pPersistentUniqueIDs, out IPortableDevicePropVariantCollection ppObjectIDs);
        void Cancel();
        void Move(IPortableDevicePropVariantCollection pObjectIDs, [MarshalAs(UnmanagedType.LPWStr)] string pszDestinationFolderObjectID, ref IPortableDevicePropVariantCollection ppResults);
        void Copy(IPortableDevicePropVariantCollection pObjectIDs, [MarshalAs(UnmanagedType.LPWStr)] string pszDestinationFolderObjectID, ref IPortableDevicePropVariantCollection ppResults);
    }

    [ComImport, Guid("7F6D695C-03DF-4439-A809-59266BEEE3A6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDeviceProperties
    {
        void GetSupportedProperties([MarshalAs(UnmanagedType.LPWStr)] string pszObjectID, out IPortableDeviceKeyCollection ppKeys);
        void GetPropertyAttributes([MarshalAs(UnmanagedType.LPWStr)] string pszObjectID, ref _tagpropertykey key, out IPortableDeviceValues ppAttributes);
        void GetValues([MarshalAs(UnmanagedType.LPWStr)] string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues);
        void SetValues([MarshalAs(UnmanagedType.LPWStr)] string pszObjectID, IPortableDeviceValues pValues, out IPortableDeviceValues ppResults);
    }

    [ComImport, Guid("FD8878AC-D841-4D17-891C-E6829CDB6934"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDeviceResources
    {
        void GetSupportedResources([MarshalAs(UnmanagedType.LPWStr)] string pszObjectID, out IPortableDeviceKeyCollection ppKeys);
        void GetResourceAttributes([MarshalAs(UnmanagedType.LPWStr)] string pszObjectID, ref _tagpropertykey key, out IPortableDeviceValues ppResourceAttributes);
        /// <summary>
        /// key names the resource, dwMode takes STGM access flags such as read or write, and
        /// pdwOptimalBufferSize comes back as the chunk size to use with the returned stream.
        /// </summary>
        void GetStream([MarshalAs(UnmanagedType.LPWStr)] string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream);
    }

    [ComImport, Guid("2C8C6DBF-E3DC-4061-BECC-8542E810D126"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDeviceCapabilities
    {
        void GetSupportedCommands(out IPortableDeviceKeyCollection ppCommands);
        void GetCommandOptions(ref _tagpropertykey command, out IPortableDeviceValues ppOptions);
    }

    [ComImport, Guid("DADA2357-E0AD-492E-98DB-DD61C53BA353"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDeviceKeyCollection
    {
        void GetCount(ref uint pcElems);
        void GetAt(uint dwIndex, ref _tagpropertykey pKey);
        void Add(ref _tagpropertykey key);
        void Clear();
        void RemoveAt(uint dwIndex);
    }

    [ComImport, Guid("89B2E422-4F1B-4316-BCEF-A44AFEA83EB3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDevicePropVariantCollection
    {
        void GetCount(ref uint pcElems);
        void GetAt(uint dwIndex, ref tag_inner_PROPVARIANT pValue);
        void Add(ref tag_inner_PROPVARIANT pValue);
    }

    /// <summary>
    /// A property bag keyed by PROPERTYKEY: each typed Set stores one value under its key, and the
    /// matching Get reads it back. Booleans travel as int, with 0 meaning false.
    /// </summary>
    [ComImport, Guid("6848F6F2-3155-4F86-B6F5-263EEEAB3143"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPortableDeviceValues
    {
        void GetCount(ref uint pcelt);
        void GetAt(uint index, ref _tagpropertykey pKey, ref tag_inner_PROPVARIANT pValue);
        void SetValue(ref _tagpropertykey key, ref tag_inner_PROPVARIANT pValue);
        void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pValue);
        void SetStringValue(ref _tagpropertykey key, [MarshalAs(UnmanagedType.LPWStr)] string value);
        void GetStringValue(ref _tagpropertykey key, [MarshalAs(UnmanagedType.LPWStr)] out string pValue);
        void SetUnsignedIntegerValue(ref _tagpropertykey key, uint value);
        void GetUnsignedIntegerValue(ref _tagpropertykey key, out uint pValue);
        void SetSignedIntegerValue(ref _tagpropertykey key, int value);
        void GetSignedIntegerValue(ref _tagpropertykey key, out int pValue);
        void SetUnsignedLargeIntegerValue(ref _tagpropertykey key, ulong value);
        void GetUnsignedLargeIntegerValue(ref _tagpropertykey key, out ulong pValue);
        void SetSignedLargeIntegerValue(ref _tagpropertykey key, long value);
        void GetSignedLargeIntegerValue(ref _tagpropertykey key, out long pValue);
        void SetFloatValue(ref _tagpropertykey key, float value);
        void GetFloatValue(ref _tagpropertykey key, out float pValue);
        void SetErrorValue(ref _tagpropertykey key, int value);
        void GetErrorValue(ref _tagpropertykey key, out int pValue);
        void SetKeyValue(ref _tagpropertykey key, ref _tagpropertykey value);
        void GetKeyValue(ref _tagpropertykey key, out _tagpropertykey pValue);
        void SetBoolValue(ref _tagpropertykey key, int value);
        void GetBoolValue(ref _tagpropertykey key, out int pValue);
        void SetIUnknownValue(ref _tagpropertykey key, [MarshalAs(UnmanagedType.IUnknown)] object pValue);
        void GetIUnknownValue(ref _tagpropertykey key, [MarshalAs(UnmanagedType.IUnknown)] out object ppValue);
        void SetGuidValue(ref _tagpropertykey key, ref Guid value);
        void GetGuidValue(ref _tagpropertykey key, out Guid pValue);
    }
}

namespace PortableDeviceTypesLib
{
    /// <summary>
    /// A creatable class of PortableDeviceTypes.dll with no members of its own: an instance made
    /// with new is cast to IPortableDeviceValues, which queries the COM object for that interface.
    /// </summary>
    [ComImport, Guid("0C15D503-D017-47CE-9016-7B3F978721CC"), ClassInterface(ClassInterfaceType.None)]
    public class PortableDeviceValues
    {
    }

    [ComImport, Guid("08A99E2F-6D6D-4B80-AF5A-BAF2BCBE4CB9"), ClassInterface(ClassInterfaceType.None)]
    public class PortableDevicePropVariantCollection
    {
    }
}
