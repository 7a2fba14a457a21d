using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Observable collection of pane items; ToArray&lt;T&gt; pulls out only the items of one kind.
    /// </summary>
    public class UIObjects : ObservableCollection<UIObject>
    {
        public UIObjects()
        {
        }

        public UIObjects(IEnumerable<UIObject> collection) : base(collection)
        {
        }

        /// <summary>
        /// Keeps collection order and skips items not of type T.
        /// </summary>
        public T[] ToArray<T>() where T : UIObject
        {
            var list = new List<T>();
            foreach (var item in this)
            {
                if (item is T)
                {
                    list.Add(item as T);
                }
            }
            return list.ToArray();
        }
    }
}
