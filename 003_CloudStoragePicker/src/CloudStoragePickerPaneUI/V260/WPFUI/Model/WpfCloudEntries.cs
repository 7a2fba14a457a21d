/*
 * An observable collection of WpfCloudEntry items that adds nothing beyond the default
 * ObservableCollection constructor.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    public class WpfCloudEntries : ObservableCollection<WpfCloudEntry>
    {
        public WpfCloudEntries() : base()
        {
        }
    }
}
