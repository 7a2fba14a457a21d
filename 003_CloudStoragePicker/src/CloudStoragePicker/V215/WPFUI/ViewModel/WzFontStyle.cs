/*
 * Internal font styles numbered from 1 to 4. All is 4, not a bitwise combination of the others.
 */
namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    enum WzFontStyle
    {
        Regular = 1,
        Bold,
        Italic,
        All
    }
}
