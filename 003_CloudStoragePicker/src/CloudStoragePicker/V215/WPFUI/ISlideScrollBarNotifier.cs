/*
 * Contract for a scroll bar that raises ModeChanged and accepts an auto-hide setting through
 * SetMode.
 */
namespace CloudStoragePicker.V215.WPFUI
{
    public interface ISlideScrollBarNotifier
    {
        event ModeChanged ModeChanged;
        void SetMode(bool autoHide);
    }
}
