using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    /// <summary>
    /// Observable list of contacts so the UI follows additions and removals.
    /// </summary>
    public class WpfContacts : ObservableCollection<IMFriend>
    {

        public WpfContacts()
        {
        }

        /// <summary>
        /// Copies an existing sequence in as the starting items.
        /// </summary>
        public WpfContacts(IEnumerable<IMFriend> collection)
            : base(collection)
        {
        }
    }
}
