using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    /// <summary>
    /// Observable collection of pane items.
    /// </summary>
    public class UIObjects : ObservableCollection<UIObject>
    {
        public UIObjects()
        {
        }

        public UIObjects(IEnumerable<UIObject> collection)
            : base(collection)
        {
        }
    }
}
