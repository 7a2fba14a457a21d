/*
 * Centers a WPF window over the top-level window that holds a native owner handle, then keeps it
 * inside the working area of the owner's screen. The owner is set and its rectangle read, in
 * device pixels, at call time. Positioning waits until SourceInitialized, when the window's handle
 * and DPI transform exist. The method must therefore be called before the window is shown.
 */
using CloudStoragePicker;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public static class SetWindowStartupCenterExtension
    {
        private const uint GA_ROOT = 2;

        public static void SetWindowStartupCenter(this Window window, IntPtr owner)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);

            // GA_ROOT walks up to the root window, so a child control handle still yields its
            // top-level window.
            IntPtr rootOwner = NativeMethods.GetAncestor(owner, GA_ROOT);
            helper.Owner = rootOwner;

            NativeMethods.RECT rc;
            NativeMethods.GetWindowRect(rootOwner, out rc);

            window.SourceInitialized += delegate
            {
                int left = rc.left;
                int width = rc.right - rc.left;
                int top = rc.top;
                int height = rc.bottom - rc.top;

                HwndSource source = HwndSource.FromHwnd(helper.Handle);
                if (source == null) { return; }

                // TransformFromDevice turns pixel values into WPF device-independent units for
                // this window's DPI.
                System.Windows.Media.Matrix matrix = source.CompositionTarget.TransformFromDevice;

                Point dpi = matrix.Transform(new Point(width, height));
                Point position = matrix.Transform(new Point(left, top));

                window.WindowStartupLocation = WindowStartupLocation.Manual;
                // For example, an owner at 100 that is 800 wide and a window 400 wide give 100 +
                // (800 − 400) / 2 = 300.
                window.Left = position.X + (dpi.X - window.ActualWidth) / 2;
                window.Top = position.Y + (dpi.Y - window.ActualHeight) / 2;

                System.Drawing.Rectangle rect = Screen.FromHandle(owner).WorkingArea;
                Point lt = matrix.Transform(new Point(rect.Left, rect.Top)), rb = matrix.Transform(new Point(rect.Right, rect.Bottom));

                // The right and bottom edges are clamped first and the left and top edges last, so
                // the top-left corner stays visible when the window is larger than the work area.
                if (window.Left + window.ActualWidth > rb.X) { window.Left = rb.X - window.ActualWidth; }
                if (window.Top + window.ActualHeight > rb.Y) { window.Top = rb.Y - window.ActualHeight; }

                if (window.Left < lt.X) { window.Left = lt.X; }
                if (window.Top < lt.Y) { window.Top = lt.Y; }
            };
        }
    }
}
