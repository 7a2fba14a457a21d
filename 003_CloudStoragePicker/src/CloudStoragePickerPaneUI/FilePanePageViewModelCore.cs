using System;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the V250/V260 file pane's page view models (root, add-cloud and folder pages): the
    /// pane they belong to, its shared context, and the runner of the page's jobs (busy cursor
    /// while a job runs, retries as the strategy says, HandleException on failure). Each version's
    /// FilePaneViewModelBase names its own pane and tells its host.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class FilePanePageViewModelCore<TFilePaneViewModel, TRootContext> : ViewModelBase
        where TFilePaneViewModel : FilePaneViewModelCore<TRootContext>
        where TRootContext : WpfFileRootContextBase
    {
        protected readonly TFilePaneViewModel _filePaneViewModel;
        private readonly Action<bool> _adjustPaneCursor;

        /// <summary>
        /// Runs a job of the page as the strategy says; called as _executor(job, strategy) or
        /// _executor.Invoke(job, strategy).
        /// </summary>
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor;

        protected FilePanePageViewModelCore(TFilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
        {
            _filePaneViewModel = filePaneViewModel;
            _adjustPaneCursor = adjustPaneCursor;
            _executor = Execute;
        }

        public TFilePaneViewModel RootViewModel
        {
            get { return _filePaneViewModel; }
        }

        public TRootContext RootContext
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
            FlatMessageWindows.DipsplayExceptionMessage(Owner, ex, false);
            return true;
        }

        /// <summary>
        /// A sideways flick on a list maximizes (true) or restores (false) the file pane over the
        /// host's window; the host is told.
        /// </summary>
        public void ExpandFilePaneExecuteAction(bool expand)
        {
            if (RootContext.IsExpand == expand)
                return;
            RootContext.IsExpand = expand;
            OnFilePaneMaximizeButton(expand);
        }

        protected abstract void OnFilePaneMaximizeButton(bool expand);

        /// <summary>
        /// The page's button that maximizes or restores the pane: the focus goes to the button
        /// shown next, the host is told.
        /// </summary>
        public void ExpandPaneExecuteAction(System.Windows.Controls.Button collapsedButton, System.Windows.Controls.Button expandButton)
        {
            RootContext.IsExpand = !RootContext.IsExpand;
            (RootContext.IsExpand ? collapsedButton : expandButton).Focus();
            OnFilePaneMaximizeButton(RootContext.IsExpand);
            OnPaneLayoutChanged();
        }

        /// <summary>
        /// Hides the pane: the focus leaves it for the host's next control.
        /// </summary>
        public void HideFilePaneExecuteAction()
        {
            if (RootContext.KeyboardInputSite != null)
                RootContext.KeyboardInputSite.OnNoMoreTabStops(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            OnFilePaneHideButton();
        }

        /// <summary>
        /// The host's further file options, over the maximized pane.
        /// </summary>
        public void MoreOptionsExecuteAction()
        {
            RootContext.IsExpand = true;
            OnFilePaneMoreOptions();
            OnPaneLayoutChanged();
        }

        protected virtual void OnFilePaneHideButton()
        {
        }

        protected virtual void OnFilePaneMoreOptions()
        {
        }

        /// <summary>
        /// The pane was maximized or restored (the page tells the host its panels' states).
        /// </summary>
        protected virtual void OnPaneLayoutChanged()
        {
        }

        public bool CanExecuteUndoAction()
        {
            return UndoContext.CanUndo;
        }

        /// <summary>
        /// Takes back the pane's last change (a rename, a move...); the host is told whether more
        /// can be taken back.
        /// </summary>
        public void UndoExecuteAction()
        {
            if (!UndoContext.CanUndo)
                return;
            _executor(() => UndoContext.UndoLast(), RetryStrategy.Create(false, 0, 500)).ContinueWith(task => OnUndoExecute(UndoContext.CanUndo));
        }

        protected abstract void OnUndoExecute(bool canUndo);

        /// <summary>
        /// Lets the user pick the destination folder of a copy or move among this computer's
        /// folders (through the local place); null when cancelled or when no local place exists.
        /// The action is left as given.
        /// </summary>
        public IPickerEntry SelectFolderPicker(Picker sourcePicker, ref SavePickerAction action, IPickerFolder startFolder = null)
        {
            string path;
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (startFolder != null && startFolder.Picker.Type == PickerType.Local)
                    dialog.SelectedPath = startFolder.FullPath;
                if (dialog.ShowDialog(new Win32Window(Owner)) != System.Windows.Forms.DialogResult.OK)
                    return null;
                path = dialog.SelectedPath;
            }
            Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Local);
            ICloudFolder folder = localPicker == null ? null : localPicker.ServiceInternal.GetFolderById(path, null);
            return folder == null ? null : localPicker.CreatePickerFolder(folder, null, RootContext.IconImages);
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
