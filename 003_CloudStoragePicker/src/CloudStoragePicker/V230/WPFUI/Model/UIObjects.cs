/*
 * Keeps an observable list of UI objects that can be filtered by concrete type into a typed array.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    public class UIObjects : ObservableCollection<UIObject>
    {
        /// <summary>
        /// Items that are not of type T, including nulls, are skipped, and an empty array results
        /// if none match.
        /// </summary>
        public T[] ToArray<T>() where T:UIObject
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
