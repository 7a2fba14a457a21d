/*
 * Mirrors folder contents as a tree of observable entries for a WPF tree view. Each WpfTreeEntry
 * wraps a UIObject and starts with one placeholder child wrapping the loading folder, so an
 * unlisted folder still shows as expandable; Init swaps in the real children once the folder is
 * listed. WpfTreeEntries.ReplaceWith brings an existing child list in line with a new one, reusing
 * matching wrappers. FillWith rebuilds the list, and TriggerOnCollectionChanged re-raises a change
 * later on the calling thread's context.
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

namespace CloudStoragePicker.V230.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ModelBase
    {
        private UIObject _uiObject;
        private WpfTreeEntries _entries;
        private bool _isEditingNameMode;

        /// <summary>
        /// Placeholder constructor: it gets no child list of its own, so placeholders are leaves.
        /// </summary>
        internal WpfTreeEntry()
        {
            _uiObject = WpfLoadingFolder.Instance;
        }

        public WpfTreeEntry(UIObject uiObject)
        {
            Entries = new WpfTreeEntries();
            Entries.Add(new WpfTreeEntry());
            Init(uiObject);
        }

        public void Init(UIObject uiObject)
        {
            InnerUIObject = uiObject;
            // An unlisted folder keeps its current children, which for a new entry is the
            // placeholder.
            if (uiObject is WpfCloudFolder && (uiObject as WpfCloudFolder).IsListed == false)
                return;  //Has't been queried. Defalutly add a StubTreeEntry.

            Entries.ReplaceWith(uiObject.Entries);
        }

        [Obfuscation(Exclude = true)]
        public UIObject InnerUIObject
        {
            get
            {
                return _uiObject;
            }
            set
            {
                if (_uiObject != value)
                {
                    _uiObject = value;
                    Notify("InnerUIObject");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfTreeEntries Entries
        {
            get
            {
                return _entries;
            }
            protected set
            {
                if (value != _entries)
                {
                    _entries = value;
                    Notify("Entries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEditingNameMode
        {
            get
            {
                return _isEditingNameMode;
            }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        /// <summary>
        /// An entry matches an item when both ID and Name are equal. Example: [A,B,C] against
        /// [A,C,D]: the backward pass matches C, drops B and matches A; the forward pass keeps A
        /// and C in place and inserts D at index 2. With replaceAll, kept entries for root entries,
        /// files and folders are re-initialised with the new item.
        /// </summary>
        public void ReplaceWith<T>(IList<T> collection, bool replaceAll = true) where T : UIObject
        {
            if (collection == null)
                return;

            bool sameAs = true;
            int count = this.Count;
            int collectionCount = collection.Count - 1;
            for (int i = count - 1; i >= 0; i--)
            {
                bool contains = false;//job内容：返回包含在treeEntryList中的但是不包含在TEntry列表中的treeEntry
                // The search restarts from the last matched position rather than the end, so
                // matches are taken in list order; the found item itself stays in range for the
                // next entry.
                for (int j = collectionCount; j >= 0; j--)
                {
                    T item = collection[j] as T;
                    if (this[i].InnerUIObject.ID == item.ID && this[i].InnerUIObject.Name == item.Name)
                    {
                        collectionCount = j;
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    this.RemoveAt(i);
                    sameAs = false;
                }
            }

            // Nothing was removed and the counts agree, so without replaceAll the list already
            // matches.
            if (sameAs && count == collection.Count && !replaceAll)
                return;

            count = this.Count;
            for (int i = 0; i < collection.Count; i++)
            {
                T item = collection[i] as T;
                if (i < count && this[i].InnerUIObject.ID == item.ID && this[i].InnerUIObject.Name == item.Name)
                {
                    if (replaceAll && 
                        (item is WpfRootPickerEntry || item is WpfCloudFile || item is WpfCloudFolder))
                    {
                        this[i].Init(item);
                    }
                }
                else
                {
                    // An entry is inserted at i, or appended when i is beyond the current count.
                    if (i > count)
                    {
                        this.Add(new WpfTreeEntry(item));
                    }
                    else
                    {
                        this.Insert(i, new WpfTreeEntry(item));
                    }
                    // Keeps count equal to this.Count so later positions compare against the
                    // shifted list.
                    count++;
                }
            }
        }

        public void FillWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            this.Clear();
            this.AddWith(collection);
        }

        public void AddWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            foreach (var item in collection)
            {
                this.Add(new WpfTreeEntry(item));
            }
        }

        /// <summary>
        /// Raises the change as a continuation on the caller's synchronization context, so it runs
        /// after the current work item instead of immediately; calling it from a thread without a
        /// context makes FromCurrentSynchronizationContext throw.
        /// </summary>
        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Task.Factory.CompletedTask().ContinueWith(_ => this.OnCollectionChanged(e),
                CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
                .IgnoreExceptions();
        }
    }
}
