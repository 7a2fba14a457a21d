/*
 * A tree node that wraps a UIObject, together with a collection of such nodes. A newly built node
 * gets one placeholder child that wraps WpfLoadingFolder.Instance, so the tree has something to
 * expand before the real children are known. Init then replaces the children with the wrapped
 * object's own entries, unless that object is a folder not yet listed, in which case the
 * placeholder stays. WpfTreeEntries.ReplaceWith matches nodes to new objects by ID and Name and
 * calls Init again on matches, so a refresh works its way down the tree.
 * TriggerOnCollectionChanged raises a change notification later, on the caller's synchronization
 * context.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    using System.Reflection;
    using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel;
    using CloudStoragePicker;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.Specialized;
    using System.Collections;
    using System.Threading.Tasks;
    using System.Threading;
    using CloudStorageService;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ObservableObject, ICloudTreeEntry
    {
        private UIObject _uiObject;

        /// <summary>
        /// Only used for the placeholder child. Its Entries stays null, so it has no children of
        /// its own.
        /// </summary>
        internal WpfTreeEntry()
        {
            this._uiObject = WpfLoadingFolder.Instance;
        }

        public WpfTreeEntry(UIObject uiObject)
        {
            Entries = new WpfTreeEntries();
            // The placeholder must be added before Init runs, because Init keeps it for unlisted
            // folders.
            Entries.Add(new WpfTreeEntry());
            Init(uiObject);
        }

        public void Init(UIObject uiObject)
        {
            InnerUIObject = uiObject;

            // An unlisted folder keeps whatever children it already has, which is the placeholder
            // for a new node or the previous children on a re-Init.
            if (uiObject is WpfCloudFolder && !(uiObject as WpfCloudFolder).IsListed)
            {
                return;
            }
            this.Entries.ReplaceWith(uiObject.Entries);
        }

        [Obfuscation(Exclude = true)]
        public UIObject InnerUIObject
        {
            get { return _uiObject; }
            set
            {
                if (_uiObject != value)
                {
                    _uiObject = value;
                    this.Notify("InnerUIObject");
                }
            }
        }

        private WpfTreeEntries _entries;
        [Obfuscation(Exclude = true)]
        public WpfTreeEntries Entries
        {
            get { return _entries; }
            protected set
            {
                if (value != _entries)
                {
                    _entries = value;
                    this.Notify("Entries");
                }
            }
        }


        private bool _isEditingNameMode;
        [Obfuscation(Exclude = true)]
        public bool IsEditingNameMode
        {
            get { return _isEditingNameMode; }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    this.Notify("IsEditingNameMode");
                }
            }
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        /// <summary>
        /// Synchronize Entries with specified collection. (Do not consider about order of items.)
        /// </summary>
        public void ReplaceWith<T>(IList<T> collection, bool replaceAll = true)
            where T : UIObject
        {
            // A null collection leaves the nodes unchanged, while an empty one removes them all.
            if (collection == null)
            {
                return;
            }

            // Flag for detecting unchanged
            bool unchanged = true;

            // Remove unnecessary items
            int myCount = this.Count;
            // candidateCount narrows as matches are found, so the search for each earlier node
            // starts no later than the last match. A node that only matches a later position is
            // removed. For own [A, B] and new [B, A], B matches at index 0, then A finds nothing
            // at or before 0 and is removed.
            int candidateCount = collection.Count - 1;
            for (int indexOfMe = myCount - 1; 0 <= indexOfMe; indexOfMe--)
            {
                bool shouldRemove = true;
                for (int indexOfCandidate = candidateCount;
                    0 <= indexOfCandidate;
                    indexOfCandidate--)
                {
                    T item = collection[indexOfCandidate];
                    if (this[indexOfMe].InnerUIObject.ID == item.ID
                        && this[indexOfMe].InnerUIObject.Name == item.Name)
                    {
                        // The bound becomes the matched index itself rather than the one before
                        // it, so two equal own nodes can both match the same candidate.
                        candidateCount = indexOfCandidate;
                        shouldRemove = false;
                        break;
                    }
                }

                // Not found 
                if (shouldRemove)
                {
                    this.RemoveAt(indexOfMe);
                    unchanged = false;
                }
            }

            // When nothing was removed and the counts match, the method returns here, so matched
            // nodes are not re-initialised even when replaceAll is true.
            if (unchanged && myCount == collection.Count)
            {
                // No need to replace 
                return;
            }

            //Add items
            myCount = Count;
            for (int iCol = 0; iCol < collection.Count; iCol++)
            {
                T item = collection[iCol];
                // Continuing the example, [B] is compared to new [B, A]. B matches position 0 and
                // is kept, and A is inserted at index 1, which gives [B, A].
                if (iCol < myCount
                    && this[iCol].InnerUIObject.ID == item.ID
                    && this[iCol].InnerUIObject.Name == item.Name)
                {
                    // already added

                    // Replace to tree
                    if (replaceAll)
                    {
                        // Only these three kinds are re-initialised in place, which refreshes
                        // their own children. Other matched items keep their wrapped object.
                        if (item is WpfRootPickerEntry || item is WpfCloudFile || item is WpfCloudFolder)
                        {
                            this[iCol].Init(item);
                        }
                    }
                    continue;
                }

                // not existing
                if (iCol > myCount)
                {
                    // Add to last
                    this.Add(new WpfTreeEntry(item));
                }
                else
                {
                    // add missing item
                    this.Insert(iCol, new WpfTreeEntry(item));
                }
                // Must be updated after every insertion, because the position check above compares
                // against the current count.
                myCount = Count;
            }
        }

        public void FillWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            // Drops every existing node, so the tree is rebuilt from scratch rather than
            // synchronised.
            this.Clear();
            this.AddWith(collection);
        }

        public void AddWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            foreach (var item in collection)
            {
                // Each new node starts with its placeholder child and then runs Init on its item.
                this.Add(new WpfTreeEntry(item));
            }
        }

        ///<summary>
        /// trigger OnCollectionChanged event only
        /// </summary>
        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has
            // no synchronization context, so this must be called from the UI thread or another
            // thread that has one. The event is then raised later on that context, not during this
            // call, and any exception a handler throws is caught and discarded.
            Task.Factory.CompletedTask().ContinueWith(
                (t) => 
                {
                    try 
                    { 
                        OnCollectionChanged(e); 
                    } 
                    catch(Exception ex)
                    {
                        var msg = ex.Message;
                    };
                },
                CancellationToken.None, TaskContinuationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext()
                ).IgnoreExceptions();
        }
    }
}
