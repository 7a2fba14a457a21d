using System.Collections.ObjectModel;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    /// <summary>
    /// ViewModel for root nodes
    /// </summary>
    public class WpfRootPickerEntries : ObservableCollection<WpfRootPickerEntry>
    {
    }
}
