/*
 * Declares four message parameter ids; the nonzero values 0x1, 0x2 and 0x4 occupy separate bits.
 */
using CloudStoragePicker.WPFUI;
using Microsoft.Win32;

namespace CloudStoragePickerPaneUI.WPFUI
{
    public enum MessageParamId
    {
        ID_WPFPANE_WITHOUTSHIFT_LPATAM = 0X0,
        ID_WPFPANE_WITHSHIFT_LPATAM = 0x1,
        ID_WPFACTIONPANE = 0x2,
        ID_WPFFILEPANE = 0x4,
    }
}
