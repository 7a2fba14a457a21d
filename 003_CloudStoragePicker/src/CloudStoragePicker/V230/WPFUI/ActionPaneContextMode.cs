/*
 * Gives the V230 and V240 namespaces matching copies of a six-value context mode enum; explicit
 * values 0 to 5 keep an integer cast between the copies meaningful.
 */
namespace CloudStoragePicker.V230.WPFUI
{
    public enum ActionPaneContextMode
    {
        NoZip = 0,
        NewZip = 1,
        SavedZip = 2,
        FilePaneMax = 3,
        FilePaneNormal = 4,
        FilePaneNormalPreview = 5
    }
}

namespace CloudStoragePicker.V240.WPFUI
{
    public enum ActionPaneContextMode
    {
        NoZip = 0,
        NewZip = 1,
        SavedZip = 2,
        FilePaneMax = 3,
        FilePaneNormal = 4,
        FilePaneNormalPreview = 5
    }
}
