/*
 * Observable collection of tree entries, each wrapping a UIObject. Its helpers sync the collection
 * in place, refill it, append to it, or raise a deferred change notification.
 */
using CloudStorageService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        /// <summary>
        /// Matches on ID and Name together. The first pass removes unmatched entries, walking
        /// backward so removals do not shift indexes still to be visited. The second pass refreshes
        /// matches when replaceAll is set and the item is a root entry, cloud file or folder; it
        /// inserts new items at their position in the list. Kept entries are never reordered:
        /// [A,B,C] synced with [B,D] becomes [B], then [B,D].
        /// </summary>
        public void ReplaceWith<T>(IList<T> collection, Boolean replaceAll = true) where T : UIObject
        {
            if (collection == null)
            {
                return;
            }

            int count = Count;
            for (int i = count - 1; i >=0; i--)
            {
                bool flag = false;
                foreach (T item in collection)
                {
                    if (this[i].InnerUIObject.ID == item.ID && this[i].InnerUIObject.Name == item.Name)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    RemoveAt(i);
                }
            }

            count = Count;
            int index = 0;
            foreach (T item in collection)
            {
                bool flag = false;
                int i = 0;
                for (; i < count; i++)
                {
                    if (this[i].InnerUIObject.ID == item.ID && this[i].InnerUIObject.Name == item.Name)
                    {
                        flag = true;
                        if (replaceAll && (item is WpfRootPickerEntry || item is WpfCloudFile || item is WpfCloudFolder))
                        {
                            this[i].Init(item);
                        }
                        break;
                    }
                }
                if (!flag)
                {
                    // Insert would throw for an index past the count, so the entry is appended
                    // instead.
                    if (index > count)
                    {
                        Add(new WpfTreeEntry(item));
                    }
                    else
                    {
                        Insert(index, new WpfTreeEntry(item));
                    }
                    // New entries join the searched range, so a later duplicate with the same ID
                    // and Name matches them rather than being inserted again.
                    count = Count;
                }
                index++;
            }
        }

        /// <summary>
        /// Clear raises a Reset, and then each item raises its own Add.
        /// </summary>
        public void FillWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            Clear();
            AddWith(collection);
        }

        public void AddWith<T>(IEnumerable<T> collection) where T : UIObject//会引发collectionChanged
        {
            foreach (T item in collection)
            {
                Add(new WpfTreeEntry(item));
            }
        }

        /// <summary>
        /// Posts OnCollectionChanged to the caller's synchronization context instead of raising it
        /// inline. FromCurrentSynchronizationContext throws on a thread without one.
        /// </summary>
        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Task.Factory.CompletedTask().ContinueWith(
                   _ =>
                   {
                       OnCollectionChanged(e);
                   },
                   CancellationToken.None,
                    TaskContinuationOptions.None,
                   TaskScheduler.FromCurrentSynchronizationContext()
                   );
        }

    }

}
