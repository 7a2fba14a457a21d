/*
 * Keeps a list of tree entries in step with a list of UI objects while changing as few items as
 * possible, so bound views get small change notifications rather than a full reset. ReplaceWith
 * first removes entries that have no ID-and-Name match in the source. It then walks the source to
 * insert missing entries and, when replaceAll is set, re-initialise matched ones. FillWith and
 * AddWith clear or append without matching, and TriggerOnCollectionChanged raises a change event
 * on the UI context on request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using UIObject = CloudStoragePickerPaneUI.UIObject;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntries : ObservableCollection<WpfTreeEntry>
    {
        public void ReplaceWith<T>(IList<T> collection, bool replaceAll = true) where T : UIObject
        {
            if (collection == null)
            {
                return;
            }

            var heads = true;
            var _this_count = this.Count;
            var toFindIndexStart = collection.Count - 1;
            // Existing entries are walked from the end so RemoveAt does not shift entries still to
            // be visited, and toFindIndexStart only moves down, so matches must keep source order.
            // E.g. entries [A,B,C] and source [A,C,D]: C matches at 1, B finds nothing from 1 down
            // and is removed, A matches at 0, leaving [A,C].
            for (var i = _this_count - 1; i >= 0; i--)
            {
                var hasMatch = false;

                for (var j = toFindIndexStart; j >= 0; j--)
                {
                    var t = collection[j];
                    if (this[i].InnerUIObject.ID == t.ID &&
                        this[i].InnerUIObject.Name == t.Name)
                    {
                        toFindIndexStart = j;
                        hasMatch = true;
                        break;
                    }
                }

                if (!hasMatch)
                {
                    this.RemoveAt(i);
                    heads = false;
                }
            }

            // Nothing was removed and the counts agree, so every item already matches in order and,
            // when matched entries are not refreshed, the insert pass would change nothing.
            if (heads && _this_count == collection.Count && !replaceAll)
            {
                return;
            }

            _this_count = this.Count;

            // Continuing the example, indexes 0 and 1 match and are kept (re-initialised only for
            // the three listed types when replaceAll is set), and D is inserted at index 2, giving
            // [A,C,D].
            for (var i = 0; i < collection.Count; i++)
            {
                var t = collection[i];
                if (i < _this_count &&
                    this[i].InnerUIObject.ID == t.ID && this[i].InnerUIObject.Name == t.Name)
                {
                    if (replaceAll && (t is WpfRootPickerEntry || t is WpfCloudFile || t is WpfCloudFolder))
                    {
                        this[i].Init(t);
                    }
                }
                else
                {
                    if (i > _this_count)
                    {
                        this.Add(new WpfTreeEntry(t));
                    }
                    else
                    {
                        this.Insert(i, new WpfTreeEntry(t));
                    }

                    _this_count = this.Count;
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
            foreach (var t in collection)
            {
                this.Add(new WpfTreeEntry(t));
            }
        }

        public void TriggerOnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The continuation is scheduled on the calling thread's synchronization context, so
            // the event is posted there rather than raised inline; with no current context,
            // FromCurrentSynchronizationContext throws.
            Task.Factory.CompletedTask()
                .ContinueWith(_ => this.OnCollectionChanged(e), CancellationToken.None,
                    TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
                .IgnoreExceptions();
        }
    }
}
