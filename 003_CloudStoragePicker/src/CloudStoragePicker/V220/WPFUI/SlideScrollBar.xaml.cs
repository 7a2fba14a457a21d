/*
 * A contract with SetMode for auto-hide and a ModeChanged event, whose delegate type comes from
 * V215 through an alias.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ModeChanged = CloudStoragePicker.V215.WPFUI.ModeChanged;

namespace CloudStoragePicker.V220.WPFUI
{
    public interface ISlideScrollBarNotifier
    {
        event ModeChanged ModeChanged;

        void SetMode(bool autoHide);
    }
}
