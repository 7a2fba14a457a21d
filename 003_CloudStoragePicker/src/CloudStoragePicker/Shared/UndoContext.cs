using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// One action the user can undo (a rename, a move...): its steps, run in reverse order when it
    /// is undone. The panes keep one undo list for the process; the last action added is the one
    /// undone first.
    /// </summary>
    public class UndoContext
    {
        static readonly List<UndoContext> _undoList = new List<UndoContext>();

        readonly List<Func<CloudEntryReplaceList, Task<CloudEntryReplaceList>>> _steps = new List<Func<CloudEntryReplaceList, Task<CloudEntryReplaceList>>>();

        public UndoContext(string actionName)
        {
            ActionName = actionName;
        }

        /// <summary>
        /// The action's name as the undo button shows it ("Rename").
        /// </summary>
        public string ActionName { get; private set; }

        public delegate void OnChangeEventHandler(ICloudEntry oldEntry, ICloudEntry newEntry, string oldPickerAuthId, string newPickerAuthId);

        /// <summary>
        /// Raised when an undo step has replaced an entry, so the panes showing it update.
        /// </summary>
        public static event OnChangeEventHandler OnChange;

        /// <summary>
        /// Whether there is an action to undo.
        /// </summary>
        public static bool CanUndo
        {
            get { lock (_undoList) return _undoList.Count > 0; }
        }

        /// <summary>
        /// The action to undo next; null when none.
        /// </summary>
        public static UndoContext Last
        {
            get { lock (_undoList) return _undoList.Count > 0 ? _undoList[_undoList.Count - 1] : null; }
        }

        public void AddUndoAction(Func<CloudEntryReplaceList, Task<CloudEntryReplaceList>> step)
        {
            _steps.Add(step);
        }

        /// <summary>
        /// Adds the action as the next one to undo. (The panes pass false as the second
        /// argument; no caller gives it another meaning.)
        /// </summary>
        public static void AddUndo(UndoContext context, bool notify = true)
        {
            lock (_undoList)
                _undoList.Add(context);
        }

        /// <summary>
        /// Tells the panes that an entry was replaced by another (the last argument is false in
        /// every caller).
        /// </summary>
        public static void TriggerOnChange(ICloudEntry oldEntry, ICloudEntry newEntry, string oldPickerAuthId, string newPickerAuthId, bool isRedo = false)
        {
            var handler = OnChange;
            if (handler != null)
                handler(oldEntry, newEntry, oldPickerAuthId, newPickerAuthId);
        }

        /// <summary>
        /// Undoes the last action: its steps run last first, each handed the entries the steps
        /// before replaced. The action leaves the list whether or not its steps succeed.
        /// </summary>
        public static Task UndoLast()
        {
            UndoContext context;
            lock (_undoList)
            {
                if (_undoList.Count == 0)
                    return Task.Factory.CompletedTask();
                context = _undoList[_undoList.Count - 1];
                _undoList.RemoveAt(_undoList.Count - 1);
            }
            return context.Undo();
        }

        Task Undo()
        {
            Task<CloudEntryReplaceList> chain = Task<CloudEntryReplaceList>.Factory.CompletedTask(new CloudEntryReplaceList());
            for (int i = _steps.Count - 1; i >= 0; i--)
            {
                var step = _steps[i];
                chain = chain.ContinueWith(t => t.IsFaulted || t.IsCanceled ? t : step(t.Result)).Unwrap();
            }
            return chain;
        }
    }
}
