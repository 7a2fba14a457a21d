/*
 * Observable list of tab items whose changes notify bound tab controls.
 */
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    public class WpfTabItems : ObservableCollection<WpfTabItem>
    {
    }
}
