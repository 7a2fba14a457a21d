using System.Collections.ObjectModel;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    /// <summary>
    /// ViewModel for all tabs
    /// </summary>
    public class WpfTabItems : ObservableCollection<WpfTabItem>
    {
    }
}
