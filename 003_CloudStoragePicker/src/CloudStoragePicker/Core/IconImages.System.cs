/*
 * Maps indexes of the shell's large system image list to indexes in this icon set.
 * TransferSystemIndex caches one result for each pair of index and shield flag. On a miss it
 * fetches the icon through GetSystemIcon, draws the shield on where asked, and registers the copy
 * with RegisterCustomIcon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CloudStoragePicker
{
    /// <summary>
    /// The shell's own icons in an IconImages set: an index of the system image list (as
    /// FileIcon gives it) is taken in once, with the UAC shield drawn on where asked.
    /// </summary>
    public partial class IconImages
    {
        const int ILD_NORMAL = 0;

        /// <summary>
        /// A -1 result is stored too, so an index the system cannot supply is not fetched again.
        /// </summary>
        readonly Dictionary<long, int> _systemIndexes = new Dictionary<long, int>();

        [DllImport("comctl32.dll")]
        static extern IntPtr ImageList_GetIcon(IntPtr imageList, int index, int flags);

        /// <summary>
        /// The index in this set of the system image list's icon; -1 where the system has none.
        /// </summary>
        public int TransferSystemIndex(int systemIndex, bool shield)
        {
            if (systemIndex < 0)
                return -1;
            // The shield flag takes the lowest bit: index 5 gives key 11 with the shield and 10
            // without.
            long key = ((long)systemIndex << 1) | (shield ? 1L : 0L);
            // The lookup, the fetch and the registration all run under the lock. Otherwise two
            // threads could each register their own copy, since the icons are different objects.
            lock (_systemIndexes)
            {
                int index;
                if (_systemIndexes.TryGetValue(key, out index))
                    return index;
                var icon = GetSystemIcon(systemIndex, shield);
                index = icon == null ? -1 : RegisterCustomIcon(icon);
                _systemIndexes[key] = index;
                return index;
            }
        }

        static Icon GetSystemIcon(int systemIndex, bool shield)
        {
            NativeMethods.SHFILEINFO info;
            // With SHGFI_USEFILEATTRIBUTES the path "folder" need not exist. The call returns the
            // large system image list.
            var imageList = NativeMethods.SHGetFileInfo("folder", NativeMethods.FILE_ATTRIBUTE_DIRECTORY, out info, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)),
                NativeMethods.SHGFI_SYSICONINDEX | NativeMethods.SHGFI_LARGEICON | NativeMethods.SHGFI_USEFILEATTRIBUTES);
            var handle = imageList == IntPtr.Zero ? IntPtr.Zero : ImageList_GetIcon(imageList, systemIndex, ILD_NORMAL);
            if (handle == IntPtr.Zero)
                return null;
            try
            {
                using (var icon = Icon.FromHandle(handle))
                {
                    if (!shield)
                        return (Icon)icon.Clone();
                    using (var bitmap = icon.ToBitmap())
                    {
                        using (var graphics = Graphics.FromImage(bitmap))
                            graphics.DrawIcon(SystemIcons.Shield, new Rectangle(0, bitmap.Height / 2, bitmap.Width / 2, bitmap.Height / 2));
                        var shielded = bitmap.GetHicon();
                        try
                        {
                            // A clone is returned because withShield wraps shielded, which the
                            // finally destroys.
                            using (var withShield = Icon.FromHandle(shielded))
                                return (Icon)withShield.Clone();
                        }
                        finally
                        {
                            NativeMethods.DestroyIcon(shielded);
                        }
                    }
                }
            }
            finally
            {
                // The handle from ImageList_GetIcon is destroyed on every path once it is
                // non-zero.
                NativeMethods.DestroyIcon(handle);
            }
        }
    }
}
