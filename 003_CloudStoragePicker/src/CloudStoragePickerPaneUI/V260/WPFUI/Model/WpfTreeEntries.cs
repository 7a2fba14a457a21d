/*
 * Keeps an observable collection of tree-entry wrappers around UIObject items. ReplaceWith syncs
 * it with a new source list, removing entries that have no match and inserting new ones by
 * position, so entries that already match stay in place. FillWith and AddWith rebuild or extend
 * the collection directly. TriggerOnCollectionChanged raises a change notification on the
 * synchronization context that is current when it is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms.Design;
using CloudStorageService;
using CloudStoragePickerPaneUI.V260.WPFUI.Controls;
using WpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntry;


namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        public void ReplaceWith<T>(IList<T> collection,bool replaceAll = true) where T: UIObject
        {
            if (collection == null)
            {
                return;
            }
            //remove
            bool lastIsSame = true;
            // The removal pass walks both lists backwards. sourceCount shrinks to the last matched
            // index, so matches must keep their order. Example: this [A,B,C] and source [A,C]. C
            // matches at j=1. B finds nothing at j=1..0 and is removed. A matches at j=0, giving
            // [A,C].
            int count = this.Count;
            int sourceCount = collection.Count - 1;
            for (int i = count - 1; i >= 0; i--)
            {
                bool isOK = false;
                //find in source
                for (int j = sourceCount; j >= 0; j--)
                {
                    T item = collection[j];
                    // Entries match only when both ID and Name are equal.
                    if (this[i].InnerUIObject.ID == item.ID && this[i].InnerUIObject.Name == item.Name)
                    {
                        sourceCount = j;
                        isOK = true;
                        break;
                    }

                }
                if (!isOK)
                {
                    this.RemoveAt(i);
                    lastIsSame = false;
                }
            }
            // If nothing was removed and the counts are equal, the lists already match. Returning
            // here also skips the Init refresh, even when replaceAll is true.
            if (lastIsSame && count == collection.Count)
            {
                return;
            }
            //add
            count = this.Count;
            for (int i = 0; i < collection.Count; i++)
            {
                T item = collection[i];
                if (i < count && this[i].InnerUIObject.ID == item.ID && this[i].InnerUIObject.Name == item.Name)
                {
                    // Matched entries are reinitialized from the new item only for these three
                    // types, and only when replaceAll is true.
                    if (replaceAll && (item is WpfRootPickerEntry || item is WpfCloudFile || item is WpfCloudFolder))
                    {
                        this[i].Init(item);
                    }
                    continue;
                }
                // Because count equals this.Count, Insert at i == count appends. Example: this
                // [A,C] and source [A,B,C]. B is inserted at 1, giving [A,B,C], and then C matches
                // at i=2.
                if (i > count)
                {
                    this.Add(new WpfTreeEntry(item));   // first lazy list will go to here
                }
                else
                {
                    this.Insert(i, new WpfTreeEntry(item));
                }
                count = this.Count;
            }
        }
        public void FillWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            // Clear raises a single Reset notification, and each Add then raises its own Add
            // notification.
            this.Clear();
            AddWith<T>(collection);
        }
        public void AddWith<T>(IEnumerable<T> collection) where T : UIObject
        {
            foreach (T item in collection)
            {
                this.Add(new WpfTreeEntry(item));
            }
        }

        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The continuation runs on the scheduler for the caller's synchronization context,
            // such as the UI thread. FromCurrentSynchronizationContext throws if the calling
            // thread has no context.
            Task.Factory.CompletedTask()
                .ContinueWith(d =>
                    {
                        try
                        {
                            // Exceptions thrown by collection-changed handlers are caught here, so
                            // they do not reach the task.
                            OnCollectionChanged(e);
                        }
                        catch (Exception ex)
                        {
                            string msg = ex.Message;
                        }
                    }
                , CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
                .IgnoreExceptions();
        }
    }
}
