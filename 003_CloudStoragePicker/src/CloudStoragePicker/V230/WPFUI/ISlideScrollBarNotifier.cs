/*
 * Both namespaces declare the same contract: SetMode takes an auto-hide flag, and the ModeChanged
 * event carries a flag of the same kind.
 */
namespace CloudStoragePicker.V230.WPFUI
{
    public interface ISlideScrollBarNotifier
    {
        event ModeChanged ModeChanged;
        void SetMode(bool autoHide);
    }

    public delegate void ModeChanged(bool autoHide);
}

namespace CloudStoragePicker.V240.WPFUI
{
    public interface ISlideScrollBarNotifier
    {
        event ModeChanged ModeChanged;
        void SetMode(bool autoHide);
    }
}
