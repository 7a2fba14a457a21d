/*
 * An observable collection of WpfCloudEntry items that raises change notifications as entries are
 * added or removed.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    public class WpfCloudEntries : System.Collections.ObjectModel.ObservableCollection<WpfCloudEntry>
    {
        public WpfCloudEntries() { }
    }
}
