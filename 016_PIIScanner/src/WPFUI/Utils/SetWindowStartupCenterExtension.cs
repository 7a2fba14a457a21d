/*
 * Positions a WPF window at the centre of a native window given by its handle. It switches the
 * window to manual placement. When the window's handle is created, it reads the owner's screen
 * rectangle and converts its centre from device pixels to WPF units.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace PIIScanner.WPFUI.Utils
{
    internal static class SetWindowStartupCenterExtension
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// Centres the window over a native owner window once its size is known.
        /// </summary>
        public static void SetWindowStartupCenter(this Window window, IntPtr owner)
        {
            // Manual placement keeps WPF from applying its own startup position over the Left and
            // Top set below.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.SourceInitialized += (sender, e) =>
            {
                RECT rect;
                // If the owner rectangle cannot be read, the window keeps whatever position it
                // already has.
                if (!GetWindowRect(owner, out rect))
                {
                    return;
                }

                var source = PresentationSource.FromVisual(window);
                // TransformFromDevice turns device pixels into device-independent units; without a
                // composition target the scale stays 1.
                double scaleX = source?.CompositionTarget?.TransformFromDevice.M11 ?? 1.0;
                double scaleY = source?.CompositionTarget?.TransformFromDevice.M22 ?? 1.0;
                double width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
                double height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
                // Example at scale 1: an owner spanning 100 to 900 has centre 500, so a 400-wide
                // window gets Left 300.
                window.Left = ((rect.Left + rect.Right) / 2.0) * scaleX - width / 2;
                window.Top = ((rect.Top + rect.Bottom) / 2.0) * scaleY - height / 2;
            };
        }
    }
}
