/*
 * Lists four colour-named grace-period and login display modes.
 */
namespace UXNag.UXNagDialogs.WPFUI.ViewModel
{
    public enum GracePeriodMode
    {
        BlueGracePeriod, OrangeGracePeriod, RedGracePeriod, BlueLogin
    }
}
