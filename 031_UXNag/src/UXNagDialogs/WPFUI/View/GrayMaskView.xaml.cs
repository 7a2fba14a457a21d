/*
 * Provides a single shared window that covers the frame of a native owner window and never takes
 * activation. CreateInstance builds it once, sized to the owner's frame bounds converted from
 * pixels to WPF units. ShowMaskDialog measures the owner again, shows the mask, and compares pixel
 * rectangles: when they drift too far apart it moves the mask with SetWindowPos. It then always
 * clears the shared reference, so the next CreateInstance builds a new window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using UXNag.UXNagDialogs.WPFUI.Controls;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;

namespace UXNag.UXNagDialogs.WPFUI.View
{
    /// <summary>
    /// GrayMaskView.xaml 的交互逻辑
    /// </summary>
    public partial class GrayMaskView : Window
    {
        /// <summary>
        /// Extended style bit that stops the window from being activated when clicked, so focus
        /// stays where it was.
        /// </summary>
        private const int WS_EX_NOACTIVATE = 0x08000000;
        /// <summary>
        /// Lets SetWindowPos change position and size while keeping the current z-order.
        /// </summary>
        private const uint SWP_NOZORDER = 0x0004;

        /// <summary>
        /// Set by CreateInstance and cleared by ReleaseInstance, which runs at the end of every
        /// ShowMaskDialog.
        /// </summary>
        private static GrayMaskView _instance = null;
        public GrayMaskView(IntPtr parent)
        {
            // With a zero handle the window gets no owner and keeps its XAML size and position.
            if (parent != IntPtr.Zero)
            {
                var noOwnerHelper = new WindowInteropHelper(this);
                noOwnerHelper.Owner = parent;
                WindowStartupLocation = WindowStartupLocation.Manual;
                NativeMethods.RECT rect;
                // The extended frame bounds are the visible frame in physical pixels.
                NativeMethods.DwmGetWindowAttribute(parent, (int)NativeMethods.DwmWindowAttribute.DWMWA_EXTENDED_FRAME_BOUNDS, out rect, Marshal.SizeOf(typeof(NativeMethods.RECT)) );
                // Converts pixels to WPF units: at a DPI of 144 the factor is 96/144 ≈ 0.667, so a
                // frame 1500 pixels wide becomes a Width of 1000.
                double dpiFactor = 96.0 / UIFeature.DPI;
                Left = rect.left * dpiFactor;
                Top = rect.top * dpiFactor;
                Width = (rect.right - rect.left) * dpiFactor;
                Height = (rect.bottom - rect.top) * dpiFactor;
                ShowInTaskbar = false;
            }
            InitializeComponent();
        }

        /// <summary>
        /// Acts on the shared instance, not on this object, and does nothing when there is no
        /// instance or the handle is zero.
        /// </summary>
        public void UpdateInstance(IntPtr parent)
        {
            if (_instance == null || parent == IntPtr.Zero)
                return;
            
            var noOwnerHelper = new WindowInteropHelper(_instance);
            noOwnerHelper.Owner = parent;
            _instance.ShowInTaskbar = false;
        }

        public static GrayMaskView CreateInstance(IntPtr parent)
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads from both creating one. The parent argument is
            // ignored once an instance exists.
            if (_instance == null)
            {
                lock (typeof(GrayMaskView))
                {
                    if (_instance == null)
                    {
                        _instance = new GrayMaskView(parent);
                    }
                }
            }
            return _instance;
        }
        /// <summary>
        /// Null before CreateInstance and after ReleaseInstance.
        /// </summary>
        public static GrayMaskView GetInstance()
        {
            return _instance;
        }

        public static void ReleaseInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// The handle is zero until the window's HWND has been created.
        /// </summary>
        public IntPtr GetWindowHandle()
        {
            return new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// Runs after the HWND exists but before the window is first shown, so the style is in
        /// place for the first display.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var noOwnerHelper = new WindowInteropHelper(this);
            int extendedStyle = NativeMethods.GetWindowLong(noOwnerHelper.Handle, NativeMethods.GWL.GWL_EXSTYLE);
            // OR-ing keeps every extended style that is already set.
            NativeMethods.SetWindowLong(noOwnerHelper.Handle, NativeMethods.GWL.GWL_EXSTYLE, extendedStyle | WS_EX_NOACTIVATE);
        }

        public void ShowMaskDialog()
        {
            WindowInteropHelper hepler = new WindowInteropHelper(this);
            NativeMethods.RECT rect;
            // Measures the owner set by the constructor or UpdateInstance, so the mask follows the
            // owner's current position.
            NativeMethods.DwmGetWindowAttribute(hepler.Owner, (int)NativeMethods.DwmWindowAttribute.DWMWA_EXTENDED_FRAME_BOUNDS, out rect, Marshal.SizeOf(typeof(NativeMethods.RECT)) );
            double dpiFactor = 96.0 / UIFeature.DPI;
            Left = rect.left * dpiFactor;
            Top = rect.top * dpiFactor;
            Width = (rect.right - rect.left) * dpiFactor;
            Height = (rect.bottom - rect.top) * dpiFactor;
            // Show returns at once; this is not a modal loop.
            Show();

            try
            {
                // The position correction runs only while the owner is visible.
                if (NativeMethods.IsWindowVisible(hepler.Owner))
                {
                    NativeMethods.RECT grayMaskEX = new NativeMethods.RECT();
                    // GetWindowRect gives the full window rectangles in pixels, which can differ
                    // from the DWM frame bounds used above; the thresholds accept small gaps.
                    // Example: a mask 1000 pixels wide over an owner 1040 wide differs by 40,
                    // which is over 30, so the mask is moved.
                    if (NativeMethods.GetWindowRect(hepler.Handle, out grayMaskEX))
                    {
                        NativeMethods.RECT layoutFrameEX = new NativeMethods.RECT();
                        if (NativeMethods.GetWindowRect(hepler.Owner, out layoutFrameEX))
                        {
                            int grayMaskWidth = grayMaskEX.right - grayMaskEX.left;
                            int layoutFrameWidth = layoutFrameEX.right - layoutFrameEX.left;
                            if ((Math.Abs(grayMaskWidth - layoutFrameWidth) > 30) ||
                                    (Math.Abs(grayMaskEX.left - layoutFrameEX.left) > 20) ||
                                    (Math.Abs(grayMaskEX.top - layoutFrameEX.top) > 20))
                            {
                                // SetWindowPos takes physical pixels, so the owner's rectangle is
                                // used without DPI conversion.
                                NativeMethods.SetWindowPos(hepler.Handle, IntPtr.Zero, 
                                                            layoutFrameEX.left, layoutFrameEX.top, layoutFrameWidth, (layoutFrameEX.bottom - layoutFrameEX.top),
                                                            SWP_NOZORDER);
                                Show();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // In finally, so GetInstance returns null after this call even if the correction
                // threw; this window stays on screen.
                ReleaseInstance();
            }
        }
    }
}
