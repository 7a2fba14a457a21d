/*
 * Centres a WPF window over the top-level native window that owns a given handle, kept inside that
 * monitor's working area. The owner rectangle is read at once in device pixels; positioning waits
 * for SourceInitialized, when the window has a handle and a transform from pixels to WPF units.
 */
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows;

namespace SbkupStub.WPFUI
{
    /// <summary>
    /// 通过winform方式，获得显示区域的宽度和高度，避免多显示器场景下消息框显示不准的问题；
    /// 非open send, extract等调用消息框show方法时要传递owner，否则就转换为消息框方新的发送方式。
    /// </summary>
    public static class SetWindowStartupCenterExtension
    {
        public static void SetWindowStartupCenter(this Window window, System.IntPtr owner)
        {
            NativeMethods.RECT rect;

            WindowInteropHelper helper = new WindowInteropHelper(window);

            // GA_ROOT climbs from a child control's handle to its top-level window, which becomes
            // both the owner and the rectangle to centre on.
            System.IntPtr hWnd = NativeMethods.GetAncestor(owner, NativeMethods.GA_ROOT);

            helper.Owner = hWnd;

            NativeMethods.GetWindowRect(hWnd, out rect);

            window.SourceInitialized += delegate
            {
                var x = rect.left;
                var width = rect.right - rect.left;
                var y = rect.top;
                var height = rect.bottom - rect.top;

                //计算位置和大小
                var source = HwndSource.FromHwnd(helper.Handle);
                if (source == null)
                {
                    return;
                }
                    
                var matrix = source.CompositionTarget.TransformFromDevice;
                Point mouse = matrix.Transform(new Point(width, height));
                Point target = matrix.Transform(new Point(x, y));

                window.WindowStartupLocation = WindowStartupLocation.Manual;
                // Example with an identity transform: owner left 100 and width 800, box width 300
                // gives Left = 100 + (800 - 300) / 2 = 350.
                window.Left = ((target.X + ((mouse.X - window.ActualWidth) / 2)));
                window.Top = (target.Y + ((mouse.Y - window.ActualHeight) / 2));

                //检查是否超出边界 （一般在主屏幕不在第一屏 且主屏幕分辨率比第一屏高时会出现）
                System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.FromHandle(owner).WorkingArea;
                Point topLeft = matrix.Transform(new Point(workingArea.Left, workingArea.Top));
                Point bottomRight = matrix.Transform(new Point(workingArea.Right, workingArea.Bottom));
                // Right and bottom overflow are corrected before left and top, so a box larger
                // than the working area ends pinned to its top-left corner.
                if (window.Left + window.ActualWidth > bottomRight.X)
                {
                    window.Left = bottomRight.X - window.ActualWidth;
                }

                if (window.Top + window.ActualHeight > bottomRight.Y)
                {
                    window.Top = bottomRight.Y - window.ActualHeight;
                }

                if (window.Left < topLeft.X)
                {
                    window.Left = topLeft.X;
                }

                if (window.Top < topLeft.Y)
                {
                    window.Top = topLeft.Y;
                }
            };
        }
    }
}
