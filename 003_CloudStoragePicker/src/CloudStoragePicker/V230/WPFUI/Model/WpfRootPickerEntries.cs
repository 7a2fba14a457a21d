/*
 * Observable list of root picker entries that raises change notifications for bindings.
 */
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    public class WpfRootPickerEntries : ObservableCollection<WpfRootPickerEntry>
    {
    }
}
