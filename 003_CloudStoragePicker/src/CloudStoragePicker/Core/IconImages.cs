using System;
using System.Collections.Generic;
using System.Drawing;

namespace CloudStoragePicker
{
    /// <summary>
    /// The icons the picker entries show, by index: a picker registers its own icon once and hands
    /// the index to its root folder; the entries' bitmaps are made from it at the pane's sizes.
    /// </summary>
    public partial class IconImages
    {
        const int SysSmallSize = 16;
        const int LargeSize = 32;
        const int JumboSize = 256;

        readonly List<Icon> _customIcons = new List<Icon>();

        /// <summary>
        /// The index of the icon; an icon registered before keeps its index.
        /// </summary>
        public int RegisterCustomIcon(Icon icon)
        {
            lock (_customIcons)
            {
                var index = _customIcons.IndexOf(icon);
                if (index < 0)
                {
                    _customIcons.Add(icon);
                    index = _customIcons.Count - 1;
                }
                return index;
            }
        }

        public IntPtr GetSysSmallBmp(int iconIndex, int overlayIndex = -1)
        {
            return GetBmp(iconIndex, SysSmallSize);
        }

        public IntPtr GetLargeBmp(int iconIndex, int overlayIndex = -1)
        {
            return GetBmp(iconIndex, LargeSize);
        }

        public IntPtr GetJumboBmp(int iconIndex, int overlayIndex = -1)
        {
            return GetBmp(iconIndex, JumboSize);
        }

        /// <summary>
        /// An HBITMAP of the registered icon at the size (the caller frees it), or IntPtr.Zero for
        /// an index that holds no icon.
        /// </summary>
        IntPtr GetBmp(int iconIndex, int size)
        {
            Icon icon;
            lock (_customIcons)
            {
                if (iconIndex < 0 || iconIndex >= _customIcons.Count)
                    return IntPtr.Zero;
                icon = _customIcons[iconIndex];
            }
            using (var sized = new Icon(icon, size, size))
            using (var bitmap = sized.ToBitmap())
                return bitmap.GetHbitmap(Color.FromArgb(0));
        }
    }
}
