using System;
using System.Windows;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    /// Centres a window over the owner's top-level window (the one copy is V260's).
    /// </summary>
    public static class SetWindowStartupCenterExtension
    {
        public static void SetWindowStartupCenter(this Window window, IntPtr owner)
        {
            CloudStoragePickerPaneUI.V260.WPFUI.Controls.SetWindowStartupCenterExtension.SetWindowStartupCenter(window, owner);
        }
    }
}
