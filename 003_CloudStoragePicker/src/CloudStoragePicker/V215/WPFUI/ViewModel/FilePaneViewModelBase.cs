using System;
using System.Linq;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    /// <summary>
    /// Base of this version's file pane page view models over its pane, context and host.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModelBase : FilePaneViewModelBase<FilePaneViewModel, WpfFileRootContext>
    {
        public FilePaneViewModelBase(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
        }

        protected override void OnFilePaneMaximizeButton(bool expand) => RootContext.Callback.OnFilePaneMaximizeButton(expand);

        protected override void OnFilePaneAddButton(DownloadList list) => RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.Add, list);
    }

    /// <summary>
    /// Base of the file pane's page view models (V215's and V220's): the pane they belong to, its shared
    /// context, and the runner of the page's jobs (busy cursor, retries, HandleException on failure).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class FilePaneViewModelBase<TFilePaneViewModel, TRootContext> : ViewModelBase
        where TFilePaneViewModel : CloudStoragePickerPaneUI.FilePaneViewModelCore<TRootContext>
        where TRootContext : CloudStoragePickerPaneUI.WpfFileRootContextBase
    {
        protected readonly TFilePaneViewModel _filePaneViewModel;
        private readonly Action<bool> _adjustPaneCursor;

        /// <summary>
        /// Runs a job of the page as the strategy says; called as _executor(job, strategy) or
        /// _executor.Invoke(job, strategy).
        /// </summary>
        protected readonly Func<Func<Task>, RetryStrategy, Task> _executor;

        protected FilePaneViewModelBase(TFilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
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
        public virtual bool HandleException(Exception ex)
        {
            FlatMessageWindows.DipsplayExceptionMessage(Owner, ex, false);
            return true;
        }

        /// <summary>
        /// Brings the page's selected item into view; pages without a list have none.
        /// </summary>
        public virtual Task<bool> SetSelectedItemVisible()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Lets the user pick the destination folder of a copy or move (a folder of this
        /// computer, through the local place); null when cancelled or when no local place exists.
        /// The action is left as given.
        /// </summary>
        public IPickerEntry SelectFolderPicker(Picker sourcePicker, ref SavePickerAction action)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog(new Win32Window(Owner)) != System.Windows.Forms.DialogResult.OK)
                    return null;
                var localPicker = PickerManager.Instance.GetLocalPicker(PickerType.Local);
                if (localPicker == null)
                    return null;
                var folder = localPicker.ServiceInternal.GetFolderById(dialog.SelectedPath, null);
                return folder == null ? null : localPicker.CreatePickerFolder(folder, null, RootContext.IconImages);
            }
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
            OnFilePaneMaximizeButton(expand);
        }

        /// <summary>
        /// Files dropped on the pane from outside are added to the open zip by the host.
        /// </summary>
        public void AddToZipForDropItemsExecuteAction(string[] paths)
        {
            if (paths == null || paths.Length == 0)
                return;
            var list = new DownloadList(paths.Select(path => new DownloadItem(null, null, path)).ToArray());
            OnFilePaneAddButton(list);
        }

        protected abstract void OnFilePaneMaximizeButton(bool expand);

        protected abstract void OnFilePaneAddButton(DownloadList list);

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
