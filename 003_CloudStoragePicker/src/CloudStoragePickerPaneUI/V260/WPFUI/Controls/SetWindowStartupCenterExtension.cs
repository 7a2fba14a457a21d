/*
 * Centers a WPF window over the top-level window that contains a given native handle and keeps it
 * inside that screen's working area. The owner's rectangle is read in device pixels when the
 * method runs. Positioning waits for SourceInitialized, when the window's HwndSource can convert
 * those pixels into WPF units.
 */
using System;

using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Forms;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
	public static class SetWindowStartupCenterExtension {
		/// <summary>
		/// Passed to GetAncestor to get the root window, so a child control's handle still resolves
		/// to its top-level window.
		/// </summary>
		private const uint GA_ROOT = 2u;

		public static void SetWindowStartupCenter(this Window window, IntPtr owner) {

			var wih = new WindowInteropHelper(window);
			var ownerHandle = NativeMethods.GetAncestor(owner, GA_ROOT);
			wih.Owner = ownerHandle;

			NativeMethods.RECT rect;
			NativeMethods.GetWindowRect(ownerHandle, out rect);
			window.SourceInitialized += (d, e) => {
				var x = rect.left;
				var width = rect.right - rect.left;
				var y = rect.top;
				var height = rect.bottom - rect.top;
				// window size取得時はDPIが反映されていない
				var source = HwndSource.FromHwnd(wih.Handle);
				// Without a source there is no transform, so the window keeps its default startup
				// location.
				if (source == null) {
					return;
				}
				// Example at 150% scaling: an owner at x=150, 1500 pixels wide, becomes 100 and
				// 1000 units, so a 400-wide window gets Left = 100 + (1000 - 400) / 2 = 400.
				var m = source.CompositionTarget.TransformFromDevice;
				var screenSize = new Point(width, height);
				var size = m.Transform(screenSize);
				var screenPos = new Point(x, y);
				var pos = m.Transform(screenPos);
				window.WindowStartupLocation = WindowStartupLocation.Manual;
				window.Left = pos.X + (size.X - window.ActualWidth) / 2;
				window.Top = pos.Y + (size.Y - window.ActualHeight) / 2;

				// Right and bottom are clamped before left and top, so a window larger than the
				// area ends up aligned to its top-left corner.
				var rec = Screen.FromHandle(owner).WorkingArea;
				var leftTopPos = m.Transform(new Point(rec.Left, rec.Top));
				var rightBottomPos = m.Transform(new Point(rec.Right, rec.Bottom));
				if (window.Left + window.ActualWidth > rightBottomPos.X) {
					window.Left = rightBottomPos.X - window.ActualWidth;
				}

				if (window.Top + window.ActualHeight > rightBottomPos.Y) {
					window.Top = rightBottomPos.Y - window.ActualHeight;
				}
				
				if (window.Left < leftTopPos.X) {
					window.Left = leftTopPos.X;
				}

				if (window.Top < leftTopPos.Y) {
					window.Top = leftTopPos.Y;
				}
			};
		}
	}
}
