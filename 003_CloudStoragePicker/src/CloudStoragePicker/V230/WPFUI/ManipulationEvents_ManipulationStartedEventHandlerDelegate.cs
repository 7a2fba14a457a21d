/*
 * Declares the started-event delegate, taking two floats, x and y, and hides it from COM.
 */
using System.Runtime.InteropServices;

namespace CloudStoragePicker.V230.WPFUI
{
    [ComVisible(false)]
    public delegate void ManipulationEvents_ManipulationStartedEventHandler(float x, float y);
}
