using System.Collections.ObjectModel;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    /// <summary>
    /// Observable list of messaging services bound to the pane.
    /// </summary>
    public class WpfIMServices : ObservableCollection<InstantMessaginService>
    {
        public WpfIMServices()
        {
        }
    }
}
