using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace CloudStoragePicker
{
    public static partial class UIUtils
    {
        /// <summary>
        /// The drag image of a selection: up to four item images (HBITMAPs, freed here) drawn
        /// overlapping in a width x height box, with the number of dragged items in its corner when
        /// more than one. Returns the new HBITMAP (the caller owns it); IntPtr.Zero without images.
        /// </summary>
        public static IntPtr CombineDragImage(List<IntPtr> bitmaps, int width, int height, int count)
        {
            if (bitmaps.Count == 0)
                return IntPtr.Zero;
            using (var image = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Transparent);
                    int step = Math.Max(1, width / 8);
                    for (int i = 0; i < bitmaps.Count; i++)
                    {
                        using (var item = Image.FromHbitmap(bitmaps[i]))
                        {
                            int offset = (bitmaps.Count - 1 - i) * step;
                            g.DrawImage(item, offset, offset, width - (bitmaps.Count - 1) * step, height - (bitmaps.Count - 1) * step);
                        }
                        NativeMethods.DeleteObject(bitmaps[i]);
                    }
                    if (count > 1)
                    {
                        using (var font = new Font(SystemFonts.DefaultFont, FontStyle.Bold))
                        {
                            string text = count.ToString();
                            var size = g.MeasureString(text, font);
                            var box = new RectangleF(width - size.Width - 4, height - size.Height - 2, size.Width + 4, size.Height + 2);
                            g.FillRectangle(Brushes.SteelBlue, box);
                            g.DrawString(text, font, Brushes.White, box.X + 2, box.Y + 1);
                        }
                    }
                }
                return image.GetHbitmap(Color.FromArgb(0));
            }
        }
    }
}
