namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// The host's share providers (social media and IM) as this version's pane and the glue's PaneUI
    /// notification manager name them: V260's contract (first commit), unchanged.
    /// </summary>
    public interface IWpfNotificationManager : V260.WPFUI.IWpfNotificationManager
    {
    }
}
