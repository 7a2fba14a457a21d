/*
 * Exposes the search box's open, submit, close and exit actions as bindable commands over an
 * IFilePaneCloudSearchViewModel passed to the constructor, so any type implementing that interface
 * can back the search UI. Each handler forwards to one interface method; OpenSearch first checks
 * EnableOpenSearchButton, and the submit handler pulls the search text from either a DataResource
 * or a plain string.
 */
using System.Reflection;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude =true, ApplyToMembers = true)]
    public class FilePaneSearchViewCommandModel
    {
        IFilePaneCloudSearchViewModel _viewModel;

        ModelCommand _openSearchCommand;
        ModelCommand _clickSearchCommand;
        ModelCommand _clickSearchCloseCommand;
        ModelCommand _exitSearchCommand;

        public FilePaneSearchViewCommandModel(IFilePaneCloudSearchViewModel viewModel)
        {
            _viewModel          = viewModel;
            _openSearchCommand  = new ModelCommand(ExecuteOpenSearch           , CanExecuteOpenSearch);
            _clickSearchCommand = new ModelCommand(ExecuteClickSearch          , CanExecuteClickSearch);
            _clickSearchCloseCommand = new ModelCommand(ExecuteClickSearchClose , CanExecuteClickSearchClose);
            _exitSearchCommand  = new ModelCommand(ExecuteExitSearchCommand    , CanExecuteExitSearchCommand);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand OpenSearchCommand
        {
            get { return _openSearchCommand; }
        }
        bool CanExecuteOpenSearch(object arg)
        {
            return true;
        }
        void ExecuteOpenSearch(object obj)
        {
            // Checked here rather than in CanExecuteOpenSearch, so the command stays enabled and a
            // press while opening is not allowed does nothing.
            if (!_viewModel.EnableOpenSearchButton)
            {
                return;
            }
            _viewModel.OpenSearchExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSearchCommand
        {
            get { return _clickSearchCommand; }
        }
        bool CanExecuteClickSearch(object arg)
        {
            return true;
        }
        /// <summary>
        /// Takes the text from DataResource.BindingTarget when wrapped, otherwise from the
        /// parameter itself; a non-string in either place yields null, not the empty string set
        /// first.
        /// </summary>
        void ExecuteClickSearch(object obj)
        {
            var searchString = string.Empty;
            if (obj is DataResource dataResource)
            {
                searchString = dataResource.BindingTarget as string;
            }
            else
            {
                searchString = obj as string;
            }
            _viewModel.ClickSearchExecuteAction(searchString, false);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSearchCloseCommand
        {
            get { return _clickSearchCloseCommand; }
        }
        bool CanExecuteClickSearchClose(object arg)
        {
            // Close is available only while IsShowSearchButton is false.
            return !_viewModel.IsShowSearchButton;
        }
        void ExecuteClickSearchClose(object obj)
        {
            _viewModel.ClickSearchCloseExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ExitSearchCommand
        {
            get { return _exitSearchCommand; }
        }

        bool CanExecuteExitSearchCommand(object arg)
        {
            return true;
        }
        void ExecuteExitSearchCommand(object obj)
        {
            // Passes false, as the submit handler does.
            _viewModel.ExitSearchExecuteAction(false);
        }
    }
}
