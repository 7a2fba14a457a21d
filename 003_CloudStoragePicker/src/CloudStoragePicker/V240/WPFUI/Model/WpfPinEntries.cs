/*
 * Observable list of WpfPinEntry items whose changes notify bound views.
 */
namespace CloudStoragePicker.V240.WPFUI.Model
{
	internal class WpfPinEntries : System.Collections.ObjectModel.ObservableCollection<WpfPinEntry>
	{
		public WpfPinEntries()
		{
		}
    }
}
