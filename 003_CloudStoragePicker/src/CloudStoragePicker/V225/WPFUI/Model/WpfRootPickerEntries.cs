/*
 * Gives the root picker entries a collection type that raises change notifications for WPF
 * binding.
 */
using System.Collections.ObjectModel;

using CloudStoragePicker.PickerEntry;
using CloudStorageService;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    public class WpfRootPickerEntries : ObservableCollection<WpfRootPickerEntry>
    {
    }
}
