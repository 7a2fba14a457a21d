/*
 * Centres a WPF window over the top-level ancestor of a native owner handle, then keeps it inside
 * the owner's screen working area. The extension method sets the interop owner and reads the
 * ancestor's rectangle at once. Positioning then happens either right away or when
 * SourceInitialized fires, because the helper needs the window's HwndSource. Positioning converts
 * device-pixel coordinates to WPF units before centring and clamping.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Interop;

namespace UXNag.Utils
{
    public static class SetWindowStartupCenterExtension
    {
        public static void SetWindowStartupCenter(this Window window, IntPtr owner, bool updatePosDirectly = false)
        {
            var helper = new WindowInteropHelper(window);
            IntPtr root = NativeMethods.GetAncestor(owner, NativeMethods.GA_ROOT);
            helper.Owner = root;

            NativeMethods.RECT rect;
            // The rectangle is captured now, so a deferred positioning uses the owner's bounds as
            // they were at this call.
            NativeMethods.GetWindowRect(root, out rect);

            if (updatePosDirectly)
            {
                // Direct mode only positions anything if the window already has an HwndSource;
                // otherwise the helper returns without effect.
                SetWindowPos(window, helper, owner, rect);
            }
            else
            {
                window.SourceInitialized += (s, e) =>
                {
                    SetWindowPos(window, helper, owner, rect);
                };
            }
        }

        private static void SetWindowPos(Window window, WindowInteropHelper helper, IntPtr owner, NativeMethods.RECT rect)
        {
            double parentLeft = rect.left;
            double parentWidth = rect.right - rect.left;
            double parentTop = rect.top;
            double parentHeight = rect.bottom - rect.top;

            HwndSource source = HwndSource.FromHwnd(helper.Handle);

            if (source == null)
                return;

            Matrix updatedTransformMatrix = source.CompositionTarget.TransformFromDevice;

            System.Windows.Point parentSize = updatedTransformMatrix.Transform(new System.Windows.Point(parentWidth, parentHeight));
            System.Windows.Point parentLocation = updatedTransformMatrix.Transform(new System.Windows.Point(parentLeft, parentTop));

            window.WindowStartupLocation = WindowStartupLocation.Manual;
            // With the parent at left 100 and width 800 after transform, a 400-wide window gets
            // Left = 100 + (800 - 400) / 2 = 300.
            window.Left = parentLocation.X + (((parentSize.X) - window.ActualWidth) / 2);
            window.Top = parentLocation.Y + (((parentSize.Y) - window.ActualHeight) / 2);

            // Screen.FromHandle returns device pixels, so the corners are transformed like the
            // parent rectangle.
            System.Drawing.Rectangle workingArea = Screen.FromHandle(owner).WorkingArea;
            System.Windows.Point workingAreaTopLeft = updatedTransformMatrix.Transform(new System.Windows.Point(workingArea.Left, workingArea.Top));
            System.Windows.Point workingAreaBottomRight = updatedTransformMatrix.Transform(new System.Windows.Point(workingArea.Right, workingArea.Bottom));

            if ((window.Left + window.ActualWidth) > workingAreaBottomRight.X)
            {
                window.Left = workingAreaBottomRight.X - window.ActualWidth;
            }

            if ((window.Top + window.ActualHeight) > workingAreaBottomRight.Y)
            {
                window.Top = workingAreaBottomRight.Y - window.ActualHeight;
            }

            // Left and top are clamped after right and bottom, so a window larger than the working
            // area keeps its top-left corner visible.
            if (window.Left < workingAreaTopLeft.X)
            {
                window.Left = workingAreaTopLeft.X;
            }

            if (window.Top < workingAreaTopLeft.Y)
            {
                window.Top = workingAreaTopLeft.Y;
            }
        }
    }
}
