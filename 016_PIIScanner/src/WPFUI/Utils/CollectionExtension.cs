using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PIIScanner.WPFUI.Utils
{
    internal static class CollectionExtension
    {
        /// <summary>
        /// Inserts the item before the first element that sorts after it, so a sorted collection
        /// stays sorted; equal items keep their insertion order.
        /// </summary>
        public static void AddSorted<T>(this ObservableCollection<T> collection, T item, IComparer<T> comparer)
        {
            int index = 0;
            while (index < collection.Count && comparer.Compare(collection[index], item) <= 0)
            {
                index++;
            }
            collection.Insert(index, item);
        }
    }
}
