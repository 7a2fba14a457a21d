using System;
using System.Runtime.InteropServices;

namespace EldaRex
{
    /// <summary>
    /// The native download list (WXF API 4) a pane hands the host: its vtable slot and a GCHandle of
    /// the managed CloudStoragePicker.DownloadList, both pointer-sized (the handle one pointer in, at
    /// offset 4 in a 32-bit process and 8 in a 64-bit one). The host reads the list through the
    /// handle, takes it over and frees the handle and the block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WXFDownloadList4
    {
        IntPtr vtable_;
        IntPtr handle_;

        public WXFDownloadList4(ref CloudStoragePicker.DownloadList list)
        {
            vtable_ = IntPtr.Zero;
            handle_ = GCHandle.ToIntPtr(GCHandle.Alloc(list));
        }

        /// <summary>
        /// Copies a download list into a block of the native heap, where the host receives it.
        /// </summary>
        internal class Marshaler<T> : ICustomMarshaler where T : struct
        {
            static readonly Marshaler<T> instance = new Marshaler<T>();

            public static ICustomMarshaler GetInstance(string cookie)
            {
                return instance;
            }

            public IntPtr MarshalManagedToNative(object managedObj)
            {
                IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
                Marshal.StructureToPtr(managedObj, p, false);
                return p;
            }

            public object MarshalNativeToManaged(IntPtr pNativeData)
            {
                return Marshal.PtrToStructure(pNativeData, typeof(T));
            }

            public void CleanUpNativeData(IntPtr pNativeData)
            {
                Marshal.FreeHGlobal(pNativeData);
            }

            public void CleanUpManagedData(object managedObj)
            {
            }

            public int GetNativeDataSize()
            {
                return Marshal.SizeOf(typeof(T));
            }
        }
    }
}
