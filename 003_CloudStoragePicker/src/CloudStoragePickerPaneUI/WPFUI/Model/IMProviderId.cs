/*
 * Fixed provider ids; Facebook and YahooMessage follow Gtalk implicitly as 23 and 24.
 */
namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    public enum IMProviderId
    {
        Gtalk = 22,
        Facebook,
        YahooMessage,
        Jabber = 29,
        Twitter = 37,
        Office365 = 43,
        Slack = 49,
        Teams = 67,
        GoogleChat = 72,
    }
}
