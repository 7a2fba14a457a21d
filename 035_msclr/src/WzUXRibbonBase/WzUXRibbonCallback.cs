/*
 * Forwards ribbon pane tab-stop notifications to the window handle stored by SetParent as a
 * WM_COMMAND message.
 */
using System;
using WzUXRibbon;

namespace WzUXRibbonBase
{
	unsafe class WzUXRibbonCallback : IRibbonCallback
    {
		private const uint WM_COMMAND = 0x0111;

		public WzUXRibbonCallback()
		{
            parent_ = null;
            callback_ = null;
		}

		public void RegisterCallback(IWzUXRibbonCallback* callback)
		{
			callback_ = callback;
		}

		public void UnregisterCallback()
		{
			callback_ = null;
		}

		public void SetParent(HWND__* parent)
		{
			parent_ = parent;
		}

		public virtual void OnPaneTabStops(int wparam, int lparam)
		{
			// Both ints are cast to uint bit for bit, so a negative value such as -1 arrives as
			// 0xFFFFFFFF.
			Module1.SendMessageW(parent_, WM_COMMAND, (uint)wparam, (uint)lparam);
			GC.KeepAlive(this);
		}

		HWND__* parent_;
		IWzUXRibbonCallback* callback_;
	};
}
