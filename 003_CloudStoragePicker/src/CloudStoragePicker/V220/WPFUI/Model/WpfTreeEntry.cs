/*
 * Mirrors UIObject hierarchies as tree nodes for a WPF tree view; each node wraps one UIObject and
 * holds its own observable list of child nodes. A new node starts with a single placeholder child
 * around the shared loading folder. Init then swaps in nodes for the object's children, unless the
 * object is a WpfCloudFolder that has not been listed yet. WpfTreeEntries.ReplaceWith reconciles
 * an existing child list against fresh objects in place, keyed on ID and Name, so matching nodes
 * are reused rather than recreated.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using CloudStorageService;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ModelBase
    {
        UIObject _uiObject;
        WpfTreeEntries _entries;

        /// <summary>
        /// Placeholder node around the loading folder; Entries stays null, so it has no child list.
        /// </summary>
        internal WpfTreeEntry()
        {
            _uiObject = WpfLoadingFolder.Instance;
        }

        public WpfTreeEntry(UIObject uiObject)
        {
            // The placeholder keeps the list non-empty until real children are known. ReplaceWith
            // later removes it unless a child has the loading folder's ID and Name, and leaves it
            // alone when the object's Entries is null.
            Entries = new WpfTreeEntries();
            Entries.Add(new WpfTreeEntry());
            Init(uiObject);
        }

        public void Init(UIObject uiObject)
        {
            InnerUIObject = uiObject;
            // An unlisted cloud folder rebinds the node but keeps its current children, such as
            // the placeholder.
            if (uiObject is WpfCloudFolder && (uiObject as WpfCloudFolder).IsListed == false)
            {
                // Not update child
                return;
            }
            Entries.ReplaceWith(uiObject.Entries);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public  UIObject InnerUIObject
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

        [System.Reflection.Obfuscation(Exclude = true)]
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

        bool _isEditingNameMode;
        [System.Reflection.Obfuscation(Exclude = true)]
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

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        /// <summary>
        /// Works in two passes keyed on the pair of ID and Name: first it drops entries with no
        /// matching object, then it walks the objects in order, reusing a match or inserting a new
        /// node at the object's position. Matches are searched over the whole list, so existing
        /// nodes are not reordered, and a renamed object counts as a removal plus an insertion.
        /// Example: entries [A, C] and objects [A, B, C] keep A, insert B at 1 and keep C, giving
        /// [A, B, C]. A null collection leaves the list untouched.
        /// </summary>
        public void ReplaceWith<T>(IList<T> collection, bool replaceAll = true) where T : UIObject
        {
            if (collection == null)
                return;

            // delete unused entries
            var count = this.Count;
            // Walks backward so that RemoveAt does not shift entries still waiting to be checked.
            for (int i = count - 1; i >= 0; i--)
            {
                bool isFound = false;
                foreach (var item in collection)
                {
                    if (this[i].InnerUIObject.ID == item.ID &&
                        this[i].InnerUIObject.Name == item.Name)
                    {
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                {
                    RemoveAt(i);
                }
            }
            count = this.Count;

            int index = 0;
            foreach (var item in collection)
            {
                bool isFound = false;

                for (int i = 0; i < count; i++)
                {
                    if (this[i].InnerUIObject.ID == item.ID &&
                        this[i].InnerUIObject.Name == item.Name)
                    {
                        isFound = true;
                        // A match is re-initialized only when replaceAll is true and the object is
                        // a root entry, cloud file or cloud folder; other matches are kept as they
                        // are.
                        if (replaceAll == false || (!(item is WpfRootPickerEntry) && !(item is WpfCloudFile) && !(item is WpfCloudFolder)))
                            break;
                        this[i].Init(item);
                        break;
                    }
                }

                if (!isFound)
                {                
                    // Insert rejects an index past the end. That can happen when several objects
                    // match the same existing node, so such nodes are appended instead.
                    if (index > count) {
                        this.Add(new WpfTreeEntry(item));
                    }
                    else
                        this.Insert(index, new WpfTreeEntry(item));

                    // The count is refreshed so later searches include the node just added.
                    count = this.Count;
                }               

                index++;
            }
        }

        /// <summary>
        /// Unlike ReplaceWith, this discards every existing node and wraps each object anew.
        /// </summary>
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
        /// Trigger onCollectionChangedEvent
        /// </summary>
        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The event is queued as a continuation on the caller's synchronization context rather
            // than raised inline. Calling from a thread without a context makes
            // FromCurrentSynchronizationContext throw.
            System.Threading.Tasks.Task.Factory.CompletedTask().ContinueWith(_ =>
            {
                OnCollectionChanged(e);
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
