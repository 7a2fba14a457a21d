/*
 * Observable navigation list whose lookup returns the index of the first entry targeting a given
 * folder, compared with ==, or -1 when none does.
 */
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    public class WpfNavigateEntries : ObservableCollection<WpfNavigateEntry>
    {
        public int GetNavigateFolderIndex(WpfCloudFolder folder)
        {
            for (int i = 0; i < this.Count; ++i)
            {
                if (this[i].NavigateTargetFolder == folder)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
