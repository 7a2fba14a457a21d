using System.Collections.ObjectModel;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    /// <summary>
    /// Observable list of recent rows.
    /// </summary>
    class WpfRecentEntries : ObservableCollection<WpfRecentEntry>
    {
    }
}
