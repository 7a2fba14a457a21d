/*
 * Declares Windows interop types for managed code: the COM image-list interface, the structures it
 * passes, flag enums for drawing and shell icon states, and the button record and common-button
 * flags used by task dialogs. SignPDF builds TASKDIALOG_BUTTON values with ids 100 and 101 and
 * passes them to TaskDialog. The file holds declarations only, with no behaviour of its own.
 */
using System;
using System.Linq;

namespace WXFSGNPDF.SgnPDFDlg.Utils
{
    /// <summary>
    /// ComImport with this GUID lets a native image-list object be cast to this interface. Calls go
    /// through the COM vtable by position, so the methods must stay in this exact order; adding,
    /// removing or reordering any of them breaks every call after it.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
    public interface IImageList
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT as an int instead of turning failures into
        /// exceptions, so a caller must check for a negative value itself. Results come back
        /// through the ref parameters. The same applies to every method below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Add(IntPtr hbmImage, IntPtr hbmMask, ref int pi);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ReplaceIcon(int i, IntPtr hicon, ref int pi);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetOverlayImage(int iImage, int iOverlay);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Replace(int i, IntPtr hbmImage, IntPtr hbmMask);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddMasked(IntPtr hbmImage, int crMask, ref int pi);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Draw(ref IMAGELISTDRAWPARAMS pimldp);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Remove(int i);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetIcon(int i, int flags, ref IntPtr picon);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetImageInfo(int i, ref IMAGEINFO pImageInfo);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Copy(int iDst, IImageList punkSrc, int iSrc, int uFlags);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Merge(int i1, IImageList punk2, int i2, int dx, int dy, ref Guid riid, ref IntPtr ppv);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Clone(ref Guid riid, ref IntPtr ppv);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetImageRect(int i, ref RECT prc);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetIconSize(ref int cx, ref int cy);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetIconSize(int cx, int cy);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetImageCount(ref int pi);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetImageCount(int uNewCount);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetBkColor(int clrBk, ref int pclr);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetBkColor(ref int pclr);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int BeginDrag(int iTrack, int dxHotspot, int dyHotspot);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int EndDrag();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DragEnter(IntPtr hwndLock, int x, int y);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DragLeave(IntPtr hwndLock);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DragMove(int x, int y);
        /// <summary>
        /// The interface is passed by ref here, unlike in Copy and Merge, where it is passed by
        /// value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetDragCursorImage(ref IImageList punk, int iDrag, int dxHotspot, int dyHotspot);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DragShowNolock(int fShow);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetDragImage(ref POINT ppt, ref POINT pptHotspot, ref Guid riid, ref IntPtr ppv);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemFlags(int i, ref int dwFlags);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetOverlayImage(int iOverlay, ref int piIndex);
    }

    /// <summary>
    /// Filled by GetImageInfo; the sequential field order must match the native structure, so the
    /// fields must not be reordered.
    /// </summary>
    public struct IMAGEINFO
    {
        public IntPtr hbmImage;
        public IntPtr hbmMask;
        public int Unused1;
        public int Unused2;
        public RECT rcImage;
    }

    /// <summary>
    /// Passed by ref to Draw; the fields follow the native layout order, and cbSize is expected to
    /// hold the structure's size, e.g. Marshal.SizeOf(typeof(IMAGELISTDRAWPARAMS)).
    /// </summary>
    public struct IMAGELISTDRAWPARAMS
    {
        public int cbSize;
        public IntPtr himl;
        public int i;
        public IntPtr hdcDst;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public int xBitmap;        // x offest from the upperleft of bitmap
        public int yBitmap;        // y offset from the upperleft of bitmap
        public int rgbBk;
        public int rgbFg;
        public int fStyle;
        public int dwRop;
        public int fState;
        public int Frame;
        public int crEffect;
    }

    /// <summary>
    /// Bit flags that combine with |, e.g. ILD_TRANSPARENT | ILD_PRESERVEALPHA is 0x1001;
    /// ILD_NORMAL is zero and adds nothing to a combination.
    /// </summary>
    [Flags]
    public enum ImageListDrawItemConstants
    {
        ILD_NORMAL = 0x0,
        ILD_TRANSPARENT = 0x1,
        ILD_BLEND25 = 0x2,
        ILD_SELECTED = 0x4,
        ILD_MASK = 0x10,
        ILD_IMAGE = 0x20,
        ILD_ROP = 0x40,
        ILD_PRESERVEALPHA = 0x1000,
        ILD_SCALE = 0x2000,
        ILD_DPISCALE = 0x4000
    }

    /// <summary>
    /// The fields are private and have no accessors, so values only enter or leave through
    /// marshaling, as in GetDragImage.
    /// </summary>
    public struct POINT
    {
        private int x;
        private int y;
    }

    /// <summary>
    /// Private fields in left, top, right, bottom order, reachable only through marshaling, e.g.
    /// GetImageRect and IMAGEINFO.rcImage.
    /// </summary>
    public struct RECT
    {
        private int left;
        private int top;
        private int right;
        private int bottom;
    }

    /// <summary>
    /// Bit flags that combine, e.g. ShellIconStateLinkOverlay | ShellIconStateSelected is 0x18000.
    /// </summary>
    [Flags]
    public enum ShellIconStateConstants
    {
        ShellIconStateNormal = 0,
        ShellIconStateLinkOverlay = 0x8000,
        ShellIconStateSelected = 0x10000,
        ShellIconStateOpen = 0x0002,
        ShellIconAddOverlays = 0x0020
    }

    /// <summary>
    /// smallIcons takes the next value after largeIcons, which is 1; the others are explicit, so
    /// the values are 0, 1, 2 and 4.
    /// </summary>
    public enum SysImageListSize
    {
        largeIcons = 0x0,
        smallIcons,
        extraLargeIcons = 0x2,
        jumbo = 0x4
    }

    /// <summary>
    /// Pack = 1 with Unicode marshals text as a pointer to a wide-character string placed right
    /// after the int id. This layout must match what the task dialog reads for each custom button.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 1)]
    public struct TASKDIALOG_BUTTON
    {
        /// <summary>
        /// The value a chosen button sends back in TaskDialogResult.dialogResult; SignPDF uses 100
        /// and 101.
        /// </summary>
        public int id;
        public string text;
    }

    /// <summary>
    /// Bit flags that combine with |, e.g. Ok | Cancel is 0x0009; None adds no button.
    /// </summary>
    [Flags]
    public enum TASKDIALOG_COMMON_BUTTON_FLAGS
    {
        None = 0x0000,
        Ok = 0x0001, // imageres.dll,-1027
        Yes = 0x0002, // shell32.dll,-16750
        No = 0x0004, // shell32.dll,-16751
        Cancel = 0x0008, // shell32.dll,-16752
        Retry = 0x0010, // shell32.dll,-16753
        Close = 0x0020  // shell32.dll,-16754
    }
}
