namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    internal partial class FilePaneRootViewModel
    {
        /// <summary>
        /// Whether an action (a rename of a recent archive...) can be undone.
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
                .ContinueWith(task => RootContext.Callback.OnUndoExecute(UndoContext.CanUndo), System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
