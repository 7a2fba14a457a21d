/*
 * Names four parameter IDs; the first three take the implicit values 0, 1 and 2, and
 * ID_WPFFILEPANE is set to 4, leaving 3 unused.
 */
namespace CloudStoragePicker.V230.WPFUI
{
    public enum MessageParamId
    {
        ///ID_WPFPANE_WITHOUTSHIFT_LPATAM
        ID_WPFPANE_WITHOUTSHIFT_LPATAM,

        ///ID_WPFPANE_WITHSHIFT_LPATAM
        ID_WPFPANE_WITHSHIFT_LPATAM,

        ///ID_WPFACTIONPANE
        ID_WPFACTIONPANE,

        ///ID_WPFFILEPANE
        ID_WPFFILEPANE = 4,

        
    }
}
