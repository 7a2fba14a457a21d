/*
 * Each interface is declared IUnknown-based, so calls bind by vtable slot. Methods must therefore
 * stay in native order with native signatures, because dropping or reordering one sends every
 * later call to the wrong native method. Methods marked PreserveSig return the HRESULT as an int
 * for the caller to check, while the others turn a failing HRESULT into an exception. Raw IntPtr
 * outputs carry unmanaged pointers that the runtime does not free.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ShellAPI
{
    // Windows shell COM interfaces (shobjidl.h / shlobj.h) as the recycle-bin and thumbnail code
    // calls them.

    public enum SIGDN : uint
    {
        /// <summary>
        /// Each value is passed unchanged to IShellItem.GetDisplayName, so it must equal the native
        /// constant exactly; the uint base lets the high-bit values be represented.
        /// </summary>
        NORMALDISPLAY = 0,
        PARENTRELATIVEPARSING = 0x80018001,
        DESKTOPABSOLUTEPARSING = 0x80028000,
        PARENTRELATIVEEDITING = 0x80031001,
        DESKTOPABSOLUTEEDITING = 0x8004c000,
        FILESYSPATH = 0x80058000,
        URL = 0x80068000,
        PARENTRELATIVEFORADDRESSBAR = 0x8007c001,
        PARENTRELATIVE = 0x80080001,
    }

    /// <summary>
    /// Values are ORed into the EnumObjects filter; for example, SHCONTF_FOLDERS |
    /// SHCONTF_NONFOLDERS asks for both kinds of child item.
    /// </summary>
    [Flags]
    public enum SHCONTF : uint
    {
        SHCONTF_FOLDERS = 0x0020,
        SHCONTF_NONFOLDERS = 0x0040,
        SHCONTF_INCLUDEHIDDEN = 0x0080,
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
    public interface IShellItem
    {
        /// <summary>
        /// Guid parameters marked LPStruct are passed by pointer, matching the native REFGUID and
        /// REFIID arguments.
        /// </summary>
        void BindToHandler(IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid bhid, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        void GetParent(out IShellItem ppsi);
        void GetDisplayName(SIGDN sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
        void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);
        void Compare(IShellItem psi, uint hint, out int piOrder);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("7e9fb0d3-919f-4307-ab2e-9b1860310c93")]
    public interface IShellItem2 : IShellItem
    {
        /// <summary>
        /// In interop a derived COM interface does not inherit its base's slots, so the five
        /// IShellItem methods are declared again, first and in the same order, before the
        /// IShellItem2 additions.
        /// </summary>
        new void BindToHandler(IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid bhid, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        new void GetParent(out IShellItem ppsi);
        new void GetDisplayName(SIGDN sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
        new void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);
        new void Compare(IShellItem psi, uint hint, out int piOrder);
        void GetPropertyStore(int flags, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        void GetPropertyStoreWithCreateObject(int flags, IntPtr punkCreateObject, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        void GetPropertyStoreForKeys(IntPtr rgKeys, uint cKeys, int flags, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        void GetPropertyDescriptionList(ref PropertyKey keyType, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
        void Update(IntPtr pbc);
        /// <summary>
        /// ppropvar points at a PROPVARIANT buffer that the caller supplies.
        /// </summary>
        void GetProperty(ref PropertyKey key, IntPtr ppropvar);
        void GetCLSID(ref PropertyKey key, out Guid pclsid);
        void GetFileTime(ref PropertyKey key, out System.Runtime.InteropServices.ComTypes.FILETIME pft);
        void GetInt32(ref PropertyKey key, out int pi);
        void GetString(ref PropertyKey key, [MarshalAs(UnmanagedType.LPWStr)] out string ppsz);
        void GetUInt32(ref PropertyKey key, out uint pui);
        void GetUInt64(ref PropertyKey key, out ulong pull);
        /// <summary>
        /// pf is a native BOOL, so any nonzero value means true.
        /// </summary>
        void GetBool(ref PropertyKey key, out int pf);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214E6-0000-0000-C000-000000000046")]
    public interface IShellFolder
    {
        /// <summary>
        /// ppidl receives a shell-allocated ID list that the caller then owns.
        /// </summary>
        void ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, ref uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);
        /// <summary>
        /// Returns the HRESULT so that S_FALSE, which can arrive with a null enumerator, is not
        /// raised as an exception.
        /// </summary>
        [PreserveSig]
        int EnumObjects(IntPtr hwnd, SHCONTF grfFlags, out IEnumIDList ppenumIDList);
        [PreserveSig]
        int BindToObject(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, out IShellFolder ppv);
        void BindToStorage(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, out IntPtr ppv);
        [PreserveSig]
        int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);
        void CreateViewObject(IntPtr hwndOwner, [In] ref Guid riid, out IntPtr ppv);
        void GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, ref uint rgfInOut);
        void GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, [In] ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);
        void GetDisplayNameOf(IntPtr pidl, uint uFlags, IntPtr lpName);
        void SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, uint uFlags, out IntPtr ppidlOut);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F2-0000-0000-C000-000000000046")]
    public interface IEnumIDList
    {
        /// <summary>
        /// Returns S_OK when celt items were fetched and S_FALSE at the end of the list, so a
        /// caller loops while the result is 0; each ID list returned in rgelt is owned by the
        /// caller.
        /// </summary>
        [PreserveSig]
        int Next(uint celt, out IntPtr rgelt, out uint pceltFetched);
        [PreserveSig]
        int Skip(uint celt);
        [PreserveSig]
        int Reset();
        [PreserveSig]
        int Clone(out IEnumIDList ppenum);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b")]
    public interface IShellItemImageFactory
    {
        /// <summary>
        /// On success, phbm holds a bitmap handle that the caller owns and must release.
        /// </summary>
        [PreserveSig]
        int GetImage(GalroVel.Win32.SIZE size, GalroVel.Win32.SIIGBF flags, out IntPtr phbm);
    }
}
