/*
 * Fixed, non-contiguous ids for instant-messaging providers; 0 and gaps such as 25 to 28 cast to
 * unnamed values.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    /// <summary>
    /// Instant messaging provider ids
    /// </summary>
    public enum IMProviderId
    {
        Gtalk = 22,
        Facebook = 23,
        YahooMessage = 24,
        Jabber = 29,
        Twitter = 37,
        Office365 = 43,
        Slack = 49,
        Teams = 67
    }
}
