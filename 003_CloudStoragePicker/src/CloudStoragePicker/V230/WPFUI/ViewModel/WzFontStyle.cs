/*
 * Font styles numbered 1 to 4, matching the V225 copy; 0 names no style.
 */
namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    internal enum WzFontStyle
    {
        Regular = 1,  
        Bold = 2,  
        Italic = 3,  
        All = 4  
    } 
}
