/*
 * An observable collection of WpfCloudEntry items that raises change notifications when entries
 * are added, removed or replaced.
 */
using System.Windows;
using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.WPFUI.Model {
    public class WpfCloudEntries : System.Collections.ObjectModel.ObservableCollection<WpfCloudEntry> {
        public WpfCloudEntries() {
        }
    }
}
