/*
 * Declares a mode-change event and a setter taking whether scroll bars auto-hide.
 */
namespace CloudStoragePickerPaneUI.WPFUI
{
    public interface ISlideScrollBarNotifier
    {
        event ModeChanged ModeChanged;

        void SetMode(bool autoHide);
    }
}
