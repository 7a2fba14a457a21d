/*
 * Exposes a mode-change event and a SetMode call taking an auto-hide flag.
 */
using System;
using ModeChanged = CloudStoragePickerPaneUI.V250.WPFUI.ModeChanged;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    public interface ISlideScrollBarNotifier
    {
        event ModeChanged ModeChanged;
        void SetMode(Boolean autoHide);
    }
}
