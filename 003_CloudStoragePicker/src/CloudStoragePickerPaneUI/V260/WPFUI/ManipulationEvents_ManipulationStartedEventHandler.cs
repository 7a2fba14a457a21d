/*
 * COM-hidden delegate receiving x and y as float values.
 */
using System.Runtime.InteropServices;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationStartedEventHandler(
    float x, float y);
}
