 namespace CloudStoragePicker.V225.WPFUI.Model
{
    /// <summary>
	/// Thin layer above observableCollection that will provied notifications of added/modifed/removed
	/// </summary>
	public class WpfIMServices : System.Collections.ObjectModel.ObservableCollection<InstantMessaginService>
    {
        /// <summary>
        /// Starts empty; services are added later and each change raises a collection notification.
        /// </summary>
        public WpfIMServices()
        {
        }
	}
}
