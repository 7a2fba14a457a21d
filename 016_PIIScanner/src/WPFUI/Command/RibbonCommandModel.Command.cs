/*
 * Exposes the ribbon's actions on scan items as cached ICommand properties. Each one forwards to
 * the shared PIIScannerViewModel through its Execute or ExecuteAsync wrapper. Commands are built
 * lazily on first read and always report as executable. The result-tab actions (dismiss, dismiss
 * all, preview and remove from zip) also log a usage event through TrackHelper after the view
 * model call returns. Create, scan, modify and delete log nothing. None of the handlers reads its
 * command parameter.
 */
using PIIScanner.WPFUI.Utils;
using PIIScanner.WPFUI.ViewModel;
using System;

namespace PIIScanner.WPFUI.Command
{
    internal class RibbonCommandModel
    {
        #region Field
        private PIIScanner.WPFUI.ViewModel.PIIScannerViewModel _viewModel;
        /// <summary>
        /// Each field holds its command once the matching getter has created it. That one instance
        /// is reused for every binding to the property.
        /// </summary>
        private ModelCommand _createCommand;
        private ModelCommand _scanCommand;
        private ModelCommand _modifyCommand;
        private ModelCommand _deleteCommand;
        private ModelCommand _dismissCommand;
        private ModelCommand _dismissAllCommand;
        private ModelCommand _previewCommand;
        private ModelCommand _removeFromZipCommand;
        #endregion Field

        public RibbonCommandModel(PIIScanner.WPFUI.ViewModel.PIIScannerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public ModelCommand CreateCommand
        {
            get
            {
                return _createCommand ?? (_createCommand = new ModelCommand(ExecuteCreateCommand,
                    (p) => true));
            }
        }
        private void ExecuteCreateCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteCreateCommand);
        }

        public ModelCommand ScanCommand
        {
            get
            {
                return _scanCommand ?? (_scanCommand = new ModelCommand(ExecuteScanCommandAsync,
                    (p) => true));
            }
        }
        /// <summary>
        /// ModelCommand needs an Action&lt;object&gt;, so this awaiting handler is async void. It
        /// returns to the caller while the scan is still running.
        /// </summary>
        private async void ExecuteScanCommandAsync(object parameter)
        {
            await _viewModel.ExecuteAsync(_viewModel.ExecuteScanCommandAsync);
        }

        public ModelCommand ModifyCommand
        {
            get
            {
                return _modifyCommand ?? (_modifyCommand = new ModelCommand(ExecuteModifyCommand,
                    (p) => true));
            }
        }
        private void ExecuteModifyCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteModifyCommand);
        }

        public ModelCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new ModelCommand(ExecuteDeleteCommand,
                    (p) => true));
            }
        }
        private void ExecuteDeleteCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteDeleteCommand);
        }

        public ModelCommand DismissCommand
        {
            get
            {
                return _dismissCommand ?? (_dismissCommand = new ModelCommand(ExecuteDismissCommand,
                    (p) => true));
            }
        }
        private void ExecuteDismissCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteDismissCommand);
            // The event is logged once Execute returns. No result from the view model call is
            // checked first.
            TrackHelper.LogActionAfterScanEvent(ResultsTabAction.Dismiss);
        }

        public ModelCommand PreviewCommand
        {
            get
            {
                return _previewCommand ?? (_previewCommand = new ModelCommand(ExecutePreviewCommand,
                    (p) => true));
            }
        }
        private void ExecutePreviewCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecutePreviewCommand);
            // Preview uses the same order as Dismiss: the view model action runs first, then the
            // Preview event is recorded.
            TrackHelper.LogActionAfterScanEvent(ResultsTabAction.Preview);
        }

        public ModelCommand RemoveFromZipCommand
        {
            get
            {
                return _removeFromZipCommand ?? (_removeFromZipCommand = new ModelCommand(ExecuteRemoveFromZipCommandAsync,
                    (p) => true));
            }
        }
        private async void ExecuteRemoveFromZipCommandAsync(object parameter)
        {
            await _viewModel.ExecuteAsync(_viewModel.ExecuteRemoveFormZipCommandAsync);
            // The log call follows the await, so the RemoveFromZip event is recorded only after
            // the asynchronous removal completes. If the awaited task throws, this line is not
            // reached.
            TrackHelper.LogActionAfterScanEvent(ResultsTabAction.RemoveFromZip);
        }

        public ModelCommand DismissAllCommand
        {
            get
            {
                return _dismissAllCommand ?? (_dismissAllCommand = new ModelCommand(ExecuteDismissAllCommand,
                    (p) => true));
            }
        }
        private void ExecuteDismissAllCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteDismissAllCommand);
            // As with Dismiss, the DismissAll event is logged after the synchronous Execute call
            // returns.
            TrackHelper.LogActionAfterScanEvent(ResultsTabAction.DismissAll);
        }
    }
}
