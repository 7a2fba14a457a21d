/*
 * Exposes the main window's actions as WPF ICommand properties that views bind to. Each command
 * becomes a call on the PIIScannerViewModel passed to the constructor. Each getter builds its
 * ModelCommand on first read and caches it in a field, so bindings always get the same instance.
 * Every handler forwards through the view model's Execute or ExecuteAsync wrapper, and the
 * asynchronous ones are awaited. Handlers that need an argument first cast the command parameter
 * and ignore anything of the wrong type. None of the commands can be disabled, because each
 * CanExecute delegate returns true.
 */
using PIIScanner.WPFUI.Controls;
using PIIScanner.WPFUI.Model;
using System;

namespace PIIScanner.WPFUI.Command
{
    internal class MainViewCommandModel
    {
        #region Field
        /// <summary>
        /// Shared by every handler. Only the constructor sets it, so one command model serves one
        /// view model for its whole life.
        /// </summary>
        private PIIScanner.WPFUI.ViewModel.PIIScannerViewModel _viewModel;

        /// <summary>
        /// Each backing field stays null until its property is first read. The null-coalescing
        /// assignment in the getter then creates the command once.
        /// </summary>
        private ModelCommand _dragFromExplorerCommand;
        private ModelCommand _chooseFileCommand;
        private ModelCommand _createScanCommand;
        private ModelCommand _learnMoreCommand;
        private ModelCommand _seeResultCommand;

        private ModelCommand _reviewCommand;
        private ModelCommand _detailCommand;
        private ModelCommand _exitPreviewCommand;
        private ModelCommand _navigateCommand;
        private ModelCommand _returnScanCommand;
        private ModelCommand _returnQuavoTorCommand;
        private ModelCommand _resetDefaultCommand;
        private ModelCommand _cancelSettingsCommand;
        private ModelCommand _saveSettingsCommand;
         #endregion Field
        /// <summary>
        /// No null check is made here, so a null view model would only fail with a
        /// NullReferenceException when a command first runs.
        /// </summary>
        public MainViewCommandModel(PIIScanner.WPFUI.ViewModel.PIIScannerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public ModelCommand DragFromExplorerCommand
        {
            get
            {
                // On the first read the field is null, so a new command is created and stored;
                // later reads return the stored one. The (p) => true predicate keeps the command
                // enabled whatever the parameter is.
                return _dragFromExplorerCommand ?? (_dragFromExplorerCommand = new ModelCommand(ExecuteDragFromExplorerCommandAsync,
                    (p) => true));
            }
        }

        /// <summary>
        /// ModelCommand accepts only an Action&lt;object&gt;, so an awaiting handler must be async
        /// void. The command's Execute returns as soon as the first await yields, before the drag
        /// work finishes.
        /// </summary>
        private async void ExecuteDragFromExplorerCommandAsync(object parameter)
        {
            // The parameter is expected to be a string array of dropped paths. A null or any other
            // type yields null, and the drop is ignored.
            var items = parameter as string[];
            if (items != null)
                await _viewModel.ExecuteAsync(() => _viewModel.ExecuteDragFromExplorerAsync(items));
        }

        public ModelCommand ChooseFileCommand
        {
            get
            {
                return _chooseFileCommand ?? (_chooseFileCommand = new ModelCommand(ExecuteChooseFileCommandAsync,
                    (p) => true));
            }
        }

        private async void ExecuteChooseFileCommandAsync(object parameter)
        {
            // The view model method is passed as a method group rather than called here, so the
            // wrapper decides when it runs.
            await _viewModel.ExecuteAsync(_viewModel.ExecuteChooseFileCommandAsync);
        }

        public ModelCommand CreateScanCommand
        {
            get
            {
                return _createScanCommand ?? (_createScanCommand = new ModelCommand(ExecuteCreateScanCommand,
                    (p) => true));
            }
        }
        /// <summary>
        /// Unlike the drag and choose-file handlers, this goes through the synchronous Execute
        /// wrapper and nothing is awaited.
        /// </summary>
        private void ExecuteCreateScanCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteCreateCommand);
        }

        

        public ModelCommand LearnMoreCommand
        {
            get
            {
                return _learnMoreCommand ?? (_learnMoreCommand = new ModelCommand(ExecuteLearnMoreCommandAsync,
                    (p) => true));
            }
        }

        private async void ExecuteLearnMoreCommandAsync(object parameter)
        {
            await _viewModel.ExecuteAsync(_viewModel.ExecuteChooseFileCommandAsync);
        }

        public ModelCommand SeeResultCommand
        {
            get
            {
                return _seeResultCommand ?? (_seeResultCommand = new ModelCommand(ExecuteSeeResultCommand,
                    (p) => true));
            }
        }
        private void ExecuteSeeResultCommand(object parameter)
        {
            var scanItem = parameter as ScheduledScanItem;
            // Only a ScheduledScanItem parameter opens results. If a binding passes any other
            // object, scanItem is null and the click does nothing. The lambda captures scanItem so
            // the wrapper can make the call with its argument.
            if (scanItem != null)
                _viewModel.Execute(() => _viewModel.ExecuteSeeResultCommand(scanItem));
        }

        public ModelCommand ResetDefaultCommand
        {
            get
            {
                return _resetDefaultCommand ?? (_resetDefaultCommand = new ModelCommand(ExecuteResetDefaultCommand,
                    (p) => true));
            }
        }
        /// <summary>
        /// Reset, save and cancel take no argument, so whatever the binding passes as the parameter
        /// is discarded.
        /// </summary>
        private void ExecuteResetDefaultCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteResetDefaultCommand);
        }

        public ModelCommand SaveSettingsCommand
        {
            get
            {
                return _saveSettingsCommand ?? (_saveSettingsCommand = new ModelCommand(ExecuteSaveSettingsCommand,
                    (p) => true));
            }
        }
        private void ExecuteSaveSettingsCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteSaveSettingsCommand);
        }

        public ModelCommand CancelSettingsCommand
        {
            get
            {
                return _cancelSettingsCommand ?? (_cancelSettingsCommand = new ModelCommand(ExecuteCancelSettingsCommand,
                    (p) => true));
            }
        }
        private void ExecuteCancelSettingsCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteCancelSettingsCommand);
        }

        public ModelCommand NavigateCommand
        {
            get
            {
                return _navigateCommand ?? (_navigateCommand = new ModelCommand(ExecuteNavigateCommand,
                    (p) => true));
            }
        }
        private void ExecuteNavigateCommand(object parameter)
        {
            // Navigation needs the clicked Breadcrumb. Any other parameter type makes breadcrumb
            // null and the command a no-op.
            var breadcrumb = parameter as Breadcrumb;
            if (breadcrumb != null)
                _viewModel.Execute(() => _viewModel.ExecuteResultNavigateCommand(breadcrumb));
        }

        public ModelCommand ReviewCommand
        {
            get
            {
                return _reviewCommand ?? (_reviewCommand = new ModelCommand(ExecuteReviewCommand,
                    (p) => true));
            }
        }
        private void ExecuteReviewCommand(object parameter)
        {
            // Review and Detail differ only by parameter type: ResultItem here, ResultFileItem
            // below. Binding either command to the other's item type makes it silently do nothing.
            var item = parameter as ResultItem;
            if (item != null)
                _viewModel.Execute(() => _viewModel.ExecuteReviewScannerCommand(item));
        }

        public ModelCommand DetailCommand
        {
            get
            {
                return _detailCommand ?? (_detailCommand = new ModelCommand(ExecuteDetailCommand,
                    (p) => true));
            }
        }
        private void ExecuteDetailCommand(object parameter)
        {
            var item = parameter as ResultFileItem;
            if (item != null)
                _viewModel.Execute(() => _viewModel.ExecuteReviewDetailCommand(item));
        }

        public ModelCommand ExitPreviewCommand
        {
            get
            {
                return _exitPreviewCommand ?? (_exitPreviewCommand = new ModelCommand(ExecuteExitPreviewCommand,
                    (p) => true));
            }
        }
        /// <summary>
        /// Exit preview and the two return commands ignore the parameter and forward straight to
        /// the view model.
        /// </summary>
        private void ExecuteExitPreviewCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteExitPreviewCommand);
        }

        public ModelCommand ReturnScanCommand
        {
            get
            {
                return _returnScanCommand ?? (_returnScanCommand = new ModelCommand(ExecuteReturnScanCommand,
                    (p) => true));
            }
        }
        private void ExecuteReturnScanCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteReturnScanCommand);
        }

        /// <summary>
        /// The property is spelled ReturnQuavotorCommand, and WPF bindings are case-sensitive, so
        /// XAML must use this spelling rather than the backing field's.
        /// </summary>
        public ModelCommand ReturnQuavotorCommand
        {
            get
            {
                return _returnQuavoTorCommand ?? (_returnQuavoTorCommand = new ModelCommand(ExecuteReturnQuavotorCommand,
                    (p) => true));
            }
        }
        private void ExecuteReturnQuavotorCommand(object parameter)
        {
            _viewModel.Execute(_viewModel.ExecuteReturnQuavotorCommand);
        }
    }
}
