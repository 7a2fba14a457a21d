/*
 * Observable list of WpfRecentEntry items; bound views see additions and removals.
 */
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    internal class WpfRecentEntries : System.Collections.ObjectModel.ObservableCollection<WpfRecentEntry>
   {
      public WpfRecentEntries()
      {
      }

   }
}
