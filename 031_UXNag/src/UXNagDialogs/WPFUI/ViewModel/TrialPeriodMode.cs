/*
 * Lists four colour-named trial-period and subscribe display modes.
 */
namespace UXNag.UXNagDialogs.WPFUI.ViewModel
{
    public enum TrialPeriodMode
    {
        GreenTrialPeriod, OrangeTrialPeriod, RedTrialPeriod, BlueSubscribe
    }
}
