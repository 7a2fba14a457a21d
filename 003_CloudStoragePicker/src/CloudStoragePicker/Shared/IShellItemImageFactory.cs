/*
 * Declares the shell's IShellItemImageFactory interface and the SIZE and SIIGBF arguments of its
 * GetImage, which asks a shell item for an HBITMAP of a given pixel size.
 */
using System;
using System.Runtime.InteropServices;

namespace CloudStoragePicker
{
    /// <summary>
    /// The shell's image of a shell item (thumbnail or icon), as an HBITMAP (shobjidl.h).
    /// </summary>
    [ComImport]
    [Guid("BCC18B79-BA16-442F-80C4-8A59C30C463B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellItemImageFactory
    {
        /// <summary>
        /// Returns the HRESULT instead of throwing; on success the caller owns the HBITMAP and
        /// frees it with DeleteObject.
        /// </summary>
        [PreserveSig]
        int GetImage(SIZE size, SIIGBF flags, out IntPtr phbm);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SIZE
    {
        public int cx;
        public int cy;

        public SIZE(int cx, int cy)
        {
            this.cx = cx;
            this.cy = cy;
        }
    }

    [Flags]
    public enum SIIGBF
    {
        SIIGBF_RESIZETOFIT = 0x00,
        SIIGBF_BIGGERSIZEOK = 0x01,
        SIIGBF_MEMORYONLY = 0x02,
        SIIGBF_ICONONLY = 0x04,
        SIIGBF_THUMBNAILONLY = 0x08,
        SIIGBF_INCACHEONLY = 0x10,
    }
}
