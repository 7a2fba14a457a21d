namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// V230's notification contract under this version's name, which the host's V225 manager implements.
    /// </summary>
    public interface IWpfNotificationManager : V230.WPFUI.IWpfNotificationManager
    {
    }
}
