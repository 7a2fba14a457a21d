using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    public class UIObjects : ObservableCollection<UIObject>
    {
        /// <summary>
        /// Returns only the entries of type T, in collection order; entries of other types are
        /// skipped and an empty collection gives an empty array.
        /// </summary>
        public T[] ToArray<T>() where T : UIObject
        {
            var entries = new List<T>();

            foreach (var entry in this)
            {
                if (entry is T)
                {
                    entries.Add(entry as T);
                }
            }

            return entries.ToArray();
        }
    }
}
