using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;


namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    /// <summary>
    /// The model of TreeView in the Folder Navigator pane
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ObservableObject, ICloudTreeEntry
    {
        private UIObject _uiObject;
        private WpfTreeEntries _entries;
        private bool _isEditingNameMode;

        /// <summary>
        /// Only for bind the LoadingFolder
        /// </summary>
        internal WpfTreeEntry()
        {
            _uiObject = WpfLoadingFolder.Instance;
        }

        /// <summary>
        /// Basic tree entry which means root entry and folder entry
        /// </summary>
        /// <param name="uiObject"></param>
        public WpfTreeEntry(UIObject uiObject)
        {
            // Starts with one placeholder child bound to the loading folder, so the tree shows an
            // expander before the folder is listed.
            Entries = new WpfTreeEntries { new WpfTreeEntry() };

            Init(uiObject);
        }

        public void Init(UIObject uiObject)
        {
            InnerUIObject = uiObject;

            // An unlisted folder keeps its current children, the placeholder for a new entry,
            // until a listing arrives.
            if (uiObject is WpfCloudFolder entryObject && !entryObject.IsListed)
            {
                return;
            }

            Entries.ReplaceWith(uiObject.Entries);
        }

        [Obfuscation(Exclude = true)]
        public UIObject InnerUIObject
        {
            get => _uiObject;
            set
            {
                if (!ReferenceEquals(_uiObject, value))
                {
                    _uiObject = value;
                    Notify(nameof(InnerUIObject));
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfTreeEntries Entries
        {
            get => _entries;
            protected set
            {
                if (!ReferenceEquals(value, _entries))
                {
                    _entries = value;
                    Notify(nameof(Entries));
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEditingNameMode
        {
            get => _isEditingNameMode;
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify(nameof(IsEditingNameMode));
                }
            }
        }
    }

    /// <summary>
    /// Because from the purpose of MVVM the ViewModel layer cant not operate INotifyPropertyChanged object count,
    /// so it abstract this ObservableCollection and add some public method to update the collection in deeply.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        /// <summary>
        /// Replace the collection with given collection
        /// The Action trigger from Adding item and Remove item type of PickerFolder are two parallel series action,
        /// so in some case IF ADD MORE THAN ONE ITEM AT THE SAME TIME, OnCollectionChanged will be crashed for incorrect NewIndex.
        /// </summary>
        /// <param name="collection"></param>
        public void ReplaceWith<T>(IList<T> collection, bool replaceAll = true) where T : UIObject
        {
            // A null listing leaves the children untouched; an empty list removes them all.
            if (collection == null)
            {
                return;
            }

            // Stays true only if no child was removed; together with an unchanged count it means
            // nothing differs.
            var sameFlag = true;

            //currentCount is the statue of FolderObject before replacing
            var currentCount = Count;

            // Mark the maxIndex Start from the last element before replacing,
            // search from tail to the position is efficient obviously.
            var maxIndex = collection.Count - 1;

            // Comparing sub and delete old items
            for (var outerLoopIndex = currentCount - 1; outerLoopIndex >= 0; outerLoopIndex--)
            {
                var hasAdded = false;
                //Start index only reduce and will revert to the last tail index when outer loop iteration end
                for (var innerLoopIndex = maxIndex; innerLoopIndex >= 0; innerLoopIndex--)
                {
                    var item = collection[innerLoopIndex];
                    // An entry matches only when both ID and Name are equal, so a rename counts as
                    // remove plus insert.
                    if (this[outerLoopIndex].InnerUIObject.ID == item.ID
                        && this[outerLoopIndex].InnerUIObject.Name == item.Name)
                    {
                        //Use the new index to search the next outer item
                        maxIndex = innerLoopIndex;
                        hasAdded = true;

                        //Break the Loop when find the equal ChildrenEntry
                        break;
                    }
                }

                if (!hasAdded)
                {
                    //Remove the entry which is not included in new collection
                    RemoveAt(outerLoopIndex);

                    sameFlag = false;
                }
            }

            // Skips the add pass when every old child was found and the counts agree, e.g. 3 old,
            // 3 new, all matched.
            if (sameFlag && currentCount == collection.Count)
            {
                return;
            }

            // Calculate the new count of Children
            currentCount = Count;

            // Comparing currentEntries with FolderObject and add or update items
            // It shouldn't ignore the same index because the Entry may be replaced by an other entry which has the same signature
            for (var index = 0; index < collection.Count; index++)
            {
                var item = collection[index];

                // Replacing shouldn't using Collection.Insert or RemoveAt method
                // because event will cause ArguementOutOfRange.
                if (index < currentCount &&
                    this[index].InnerUIObject.ID == item.ID &&
                    this[index].InnerUIObject.Name == item.Name)
                {
                    // Literally replace the InnerUIObject
                    if (replaceAll && (item is WpfRootPickerEntry || item is WpfCloudFile || item is WpfCloudFolder))
                    {
                        this[index].Init(item);
                    }

                    // Reset the index and currentEntriesCount
                    continue;
                }

                //If the current newEntries length is greater than the collection
                //it means the index is end of collection or middle of collection
                if (index > currentCount)
                {
                    Add(new WpfTreeEntry(item));
                }
                else
                {
                    Insert(index, new WpfTreeEntry(item));
                }

                //This line equals to the children initial count++
                currentCount = Count;
            }
        }

        /// <summary>
        /// Rebuilds the children from scratch, raising a Reset then one Add per item.
        /// </summary>
        public void FillWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            Clear();
            AddWith(collection);
        }

        public void AddWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            foreach (var item in collection)
            {
                Add(new WpfTreeEntry(item));
            }
        }

        /// <summary>
        /// Raises the event on the captured synchronization context, so this must be called from
        /// the UI thread for the continuation to run there.
        /// </summary>
        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // WPF thread safe mechanism make crashing when update collection filling off main thread
            // This method will be invoked when comparing with FileQueue
            Task.Factory.CompletedTask().ContinueWith(t =>
            {
                try
                {
                    // Exceptions from bound views are swallowed so a stale notification cannot
                    // fault the continuation.
                    OnCollectionChanged(e);
                }
                catch (Exception ex)
                {
                    var test = ex.Message;
                    // Maybe some ui object has been removed
                }
            },
            CancellationToken.None,
            TaskContinuationOptions.None,
            TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();
        }
    }
}
