using System;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the file pane's page view models: the pane they belong to, its shared context, the
    /// runner of the page's jobs (busy cursor, retries, HandleException on failure) and the undo
    /// of the pane's last action.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : ViewModelBase
    {
        protected readonly FilePaneViewModel _filePaneViewModel;
        private readonly Action<bool> _adjustPaneCursor;

        /// <summary>
        /// Runs a job of the page as the strategy says; called as _executor(job, strategy) or
        /// _executor.Invoke(job, strategy).
        /// </summary>
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor;

        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
        {
            _filePaneViewModel = filePaneViewModel;
            _adjustPaneCursor = adjustPaneCursor;
            _executor = Execute;
        }

        public FilePaneViewModel RootViewModel
        {
            get { return _filePaneViewModel; }
        }

        public WpfFileRootContext RootContext
        {
            get { return _filePaneViewModel.RootContext; }
        }

        public IntPtr Owner
        {
            get { return RootContext.Owner; }
        }

        /// <summary>
        /// Set while a pen press expands an item, so the click that follows is not taken as an
        /// open.
        /// </summary>
        public bool StylusExandMode { get; set; }

        /// <summary>
        /// Shows a failed job's error; true when it was dealt with.
        /// </summary>
        public virtual bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(Owner, ex, false);
            return true;
        }

        /// <summary>
        /// A sideways flick on a list expands (true) or restores (false) the file pane over the
        /// host's window.
        /// </summary>
        public void ExpandFilePaneExecuteAction(bool expand)
        {
            if (RootContext.IsExpand == expand)
                return;
            RootContext.IsExpand = expand;
            RootContext.Callback.OnFilePaneMaximizeButton(expand);
        }

        /// <summary>
        /// Lets the user pick the destination folder of a copy or move (a folder of this
        /// computer, through the local place), starting in the given folder when there is one;
        /// null when cancelled or when no local place exists. The action is left as given.
        /// </summary>
        public IPickerEntry SelectFolderPicker(Picker sourcePicker, ref SavePickerAction action, IPickerFolder startFolder)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (startFolder != null && !string.IsNullOrEmpty(startFolder.SystemPath))
                    dialog.SelectedPath = startFolder.SystemPath;
                if (dialog.ShowDialog(new OwnerWindow(Owner)) != System.Windows.Forms.DialogResult.OK)
                    return null;
                var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Local);
                if (localPicker == null)
                    return null;
                var folder = localPicker.ServiceInternal.GetFolderById(dialog.SelectedPath, null);
                return folder == null ? null : localPicker.CreatePickerFolder(folder, null, RootContext.IconImages);
            }
        }

        /// <summary>
        /// Whether an action of the pane (a rename, a move...) can be undone.
        /// </summary>
        public bool CanExecuteUndoAction()
        {
            return UndoContext.CanUndo;
        }

        /// <summary>
        /// Undoes the last action, then tells the host whether more can be undone.
        /// </summary>
        public void UndoExecuteAction()
        {
            _executor(() => UndoContext.UndoLast(), RetryStrategy.Create(false, 0, 500))
                .ContinueWith(task => RootContext.Callback.OnUndoExecute(UndoContext.CanUndo), TaskScheduler.FromCurrentSynchronizationContext());
        }

        private sealed class OwnerWindow : System.Windows.Forms.IWin32Window
        {
            public OwnerWindow(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; private set; }
        }

        private Task Execute(Func<Task> job, RetryStrategy strategy)
        {
            AdjustPaneCursor(false);
            return RetryExecutor.Invoke(job, strategy).ContinueWith(task =>
            {
                AdjustPaneCursor(true);
                if (task.IsFaulted && !(task.Exception.GetBaseException() is CloudOperationIgnoredByUserException))
                    HandleException(task.Exception.GetBaseException());
                return task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }

        private void AdjustPaneCursor(bool enable)
        {
            if (_adjustPaneCursor != null)
                _adjustPaneCursor(enable);
        }
    }
}
