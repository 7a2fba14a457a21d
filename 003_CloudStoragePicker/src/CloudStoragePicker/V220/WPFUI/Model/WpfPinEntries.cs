using System.Collections.ObjectModel;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    /// <summary>
    /// Observable list of pinned rows.
    /// </summary>
    class WpfPinEntries : ObservableCollection<WpfPinEntry>
    {
    }
}
