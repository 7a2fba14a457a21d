using System;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Base of the 2.40 file pane's page view models (root, add-cloud and folder pages, and the
    /// folder page's parts): the pane they belong to, its shared context, and the two runners of
    /// the page's jobs. _executor shows the busy cursor while a job of the user runs;
    /// _externalExecutor runs jobs that the pane starts on its own (searches) and leaves the
    /// cursor alone. Both retry as the strategy says and hand a failure to HandleException.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    [Obsolete("The page view models share the pane's state through FilePaneViewModel.")]
    public class FilePaneViewModelBase : ViewModelBase
    {
        protected readonly FilePaneViewModel _filePaneViewModel;
        protected readonly Action<bool> _adjustPaneCursor;
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor;
        protected readonly Func<Func<Task>, RetryStrategy, Task> _externalExecutor;

        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
        {
            _filePaneViewModel = filePaneViewModel;
            _adjustPaneCursor = adjustPaneCursor;
            _executor = (job, strategy) => Run(job, strategy, true);
            _externalExecutor = (job, strategy) => Run(job, strategy, false);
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
        protected virtual bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(Owner, ex);
            return true;
        }

        /// <summary>
        /// A sideways flick on a list maximizes (true) or restores (false) the file pane.
        /// </summary>
        public void ExpandFilePaneExecuteAction(bool expand)
        {
            if (RootContext.IsExpand == expand)
                return;
            RootContext.IsExpand = expand;
            RootContext.Callback.OnFilePaneMaximizeButton(expand);
        }

        /// <summary>
        /// Lets the user pick the destination folder of a copy or move among the folders of this
        /// computer; null when cancelled or when no local place is there.
        /// </summary>
        public IPickerFolder SelectFolderPicker(Picker sourcePicker, ref SavePickerAction action)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog(new Win32Window(Owner)) != System.Windows.Forms.DialogResult.OK)
                    return null;
                Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Local);
                ICloudFolder folder = localPicker == null ? null : localPicker.ServiceInternal.GetFolderById(dialog.SelectedPath, null);
                return folder == null ? null : localPicker.CreatePickerFolder(folder, null, RootContext.IconImages);
            }
        }

        /// <summary>
        /// Whether the last change in the pane can be taken back.
        /// </summary>
        public virtual bool CanExecuteUndoAction()
        {
            return UndoContext.CanUndo;
        }

        /// <summary>
        /// Takes back the last change made in the pane (rename, move, new folder...).
        /// </summary>
        public virtual void UndoExecuteAction()
        {
            if (!UndoContext.CanUndo)
                return;
            _executor(() => UndoContext.UndoLast(), RetryStrategy.Create(false)).IgnoreExceptions();
            RootContext.Callback.OnUndoExecute(UndoContext.CanUndo);
        }

        /// <summary>
        /// IFilePaneCloudViewModel's New item: none here; the host's ID_FILEPANE_NEW_ITEM runs the
        /// context menu's New item (NewExecuteAction).
        /// </summary>
        public virtual void NewItemExecuteAction()
        {
        }

        private Task Run(Func<Task> job, RetryStrategy strategy, bool showBusy)
        {
            if (showBusy)
                AdjustPaneCursor(false);
            var scheduler = System.Threading.SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            return RetryExecutor.Invoke(job, strategy).ContinueWith(task =>
            {
                if (showBusy)
                    AdjustPaneCursor(true);
                if (task.IsFaulted && !(task.Exception.GetBaseException() is CloudOperationIgnoredByUserException))
                    HandleException(task.Exception.GetBaseException());
                return task;
            }, scheduler).Unwrap();
        }

        private void AdjustPaneCursor(bool enable)
        {
            if (_adjustPaneCursor != null)
                _adjustPaneCursor(enable);
        }
    }
}
