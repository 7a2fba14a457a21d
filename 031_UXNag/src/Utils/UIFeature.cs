using System;
using System.Drawing;

namespace UXNag.Utils
{
    /// <summary>
    /// Display facts read once from the system.
    /// </summary>
    internal static class UIFeature
    {
        private static int _dpi;

        /// <summary>
        /// System DPI (96 at 100 % scaling); the mask and guide overlays divide by it to turn
        /// physical pixels into WPF units.
        /// </summary>
        public static int DPI
        {
            get
            {
                if (_dpi == 0)
                {
                    using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        _dpi = (int)graphics.DpiX;
                    }
                }
                return _dpi;
            }
        }
    }
}
