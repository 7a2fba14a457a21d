/*
 * Names licence kinds; NONE is zero, so an uninitialised value means none.
 */
namespace UXNag.UXNagBanner.WPFUI.View
{
    public enum RegActLibLicenType
    {
        NONE = 0,
        CRM,
        ROC
    }
}
