/*
 * Child list of a tree node, kept in step with a list of UIObjects. An entry matches an item when
 * its inner object's ID and Name both equal the item's. ReplaceWith removes unmatched entries,
 * re-initialises matched ones and inserts new ones in source order, so existing WpfTreeEntry
 * objects are kept across a refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        #region Public Methods
        /// <summary>
        /// A null collection leaves the list unchanged. Example: with current [A, C] and new [A, B,
        /// C], step 1 keeps both; step 2 finds A, inserts B at index 1 and finds C, giving [A, B,
        /// C]. An item with the same ID but a new Name is removed and added again as a new entry.
        /// </summary>
        public void ReplaceWith<T>(IList<T> collection, bool replaceAll = true) where T : UIObject
        {
            if (collection == null)
            {
                return;
            }

            // 1. Delete redundant ones
            var count = Count;
            // Walks backwards so RemoveAt does not shift entries not yet checked.
            for (int i = count - 1; i >= 0; --i)
            {
                var find = false;
                foreach (var newItem in collection)
                {
                    if (this[i].InnerUIObject.ID == newItem.ID && this[i].InnerUIObject.Name == newItem.Name)
                    {
                        find = true;
                        break;
                    }
                }

                if (!find)
                    RemoveAt(i);
            }

            // 2. Replace Existing ones
            // 3. Insert the newly added ones
            count = Count;
            var j = 0;
            foreach (var newItem in collection)
            {
                var find = false;
                for (int k = 0; k < count; ++k)
                {
                    if (this[k].InnerUIObject.ID == newItem.ID && this[k].InnerUIObject.Name == newItem.Name)
                    {
                        find = true;
                        // Existing entries are re-initialised only for root, file and folder
                        // objects, and only when replaceAll is true.
                        if(replaceAll && (newItem is WpfRootPickerEntry || newItem is WpfCloudFile || newItem is WpfCloudFolder))
                        {
                            this[k].Init(newItem);
                        }
                        break;
                    }
                }
                if (!find)
                {
                    // j is the item's index in the source; past the end of the list the entry is
                    // appended instead.
                    if(j > count)
                    {
                        Add(new WpfTreeEntry(newItem));
                    }
                    else
                    {
                        Insert(j, new WpfTreeEntry(newItem));
                    }
                    // count is refreshed so later searches also see the entry just inserted.
                    count = Count;
                }
                j++;
            }
        }

        public void FillWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            Clear();
            AddWith(collection);
        }

        public void AddWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            foreach (var i in collection)
            {
                Add(new WpfTreeEntry(i));
            }
        }

        /// <summary>
        /// Raises the collection-changed event later, on the synchronization context current at the
        /// call, by continuing a completed task there.
        /// </summary>
        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Task.Factory.CompletedTask().ContinueWith(_ => OnCollectionChanged(e),
                CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion Public Methods
    }
}
