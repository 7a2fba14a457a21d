/*
 * Wraps four search commands around an IFilePaneCloudSearchViewModel that is given to the
 * constructor and kept in _viewModel. Each command forwards to a matching search action on that
 * view model. Opening search is gated inside its execute method by EnableOpenSearchButton, while
 * the close command's can-execute depends on IsShowSearchButton, so both read the view model's
 * state at call time. Click-search and exit each pass false to their view-model action.
 */
using System.Linq;
using System.Reflection;

using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using CloudStoragePickerPaneUI.WPFUI.ViewModel;
namespace CloudStoragePickerPaneUI.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneSearchViewCommandModel
    {
        #region Command Fields.
        private IFilePaneCloudSearchViewModel _viewModel;
        private ModelCommand _openSearchCommand;
        private ModelCommand _clickSearchCommand;
        private ModelCommand _clickSearchCloseCommand;
        private ModelCommand _exitSearchCommand;
        #endregion

        public FilePaneSearchViewCommandModel(IFilePaneCloudSearchViewModel viewModel)
        {
            _viewModel = viewModel;

            _openSearchCommand = new ModelCommand(this.ExecuteOpenSearch, this.CanExecuteOpenSearch);
            _clickSearchCommand = new ModelCommand(this.ExecuteClickSearch, this.CanExecuteClickSearch);
            _clickSearchCloseCommand = new ModelCommand(this.ExecuteClickSearchClose, this.CanExecuteClickSearchClose);
            _exitSearchCommand = new ModelCommand(this.ExecuteExitSearchCommand, this.CanExecuteExitSearchCommand);
        }

        #region Old Cloud Seach Event.
        /// <summary>
        /// App clicks search button event.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand OpenSearchCommand
        {
            get { return _openSearchCommand; }
        }

        private bool CanExecuteOpenSearch(object arg)
        {
            return true;
        }

        private void ExecuteOpenSearch(object obj)
        {
            // The check sits in the execute method, not in CanExecuteOpenSearch, so the command
            // still reports itself executable but does nothing while EnableOpenSearchButton is
            // false.
            if (!_viewModel.EnableOpenSearchButton)
            {
                return;
            }
            _viewModel.OpenSearchExecuteAction();
        }


        /// <summary>
        /// OK button down event from search close button down.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSearchCommand
        {
            get { return _clickSearchCommand; }
        }

        private bool CanExecuteClickSearch(object arg)
        {
            return true;
        }

        /// <summary>
        /// Accepts either a DataResource, using its BindingTarget, or a plain string. The query
        /// becomes null when the target is not a string or obj is neither type, and that null is
        /// passed on unchanged.
        /// </summary>
        private void ExecuteClickSearch(object obj)
        {
            string query = string.Empty;
            DataResource data = obj as DataResource;
            if (data != null)
            {
                query = data.BindingTarget as string;
            }
            else
            {
               query = obj as string;
            }
            _viewModel.ClickSearchExecuteAction(query, false);
        }

        /// <summary>
        /// If search button clicked, search close button will be changed close ok.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSearchCloseCommand
        {
            get { return _clickSearchCloseCommand; }
        }

        private bool CanExecuteClickSearchClose(object arg)
        {
            // Executable only while IsShowSearchButton is false, so it is the inverse of the
            // search button's flag.
            return !_viewModel.IsShowSearchButton;
        }

        private void ExecuteClickSearchClose(object obj)
        {
            _viewModel.ClickSearchCloseExecuteAction();
        }

        /// <summary>
        /// Exit from current search mode and remove application search result with recover to search request make sense.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ExitSearchCommand
        {
            get { return _exitSearchCommand; }
        }

        private bool CanExecuteExitSearchCommand(object arg)
        {
            return true;
        }
        /// <summary>
        /// The parameter is ignored; exit always calls ExitSearchExecuteAction with false.
        /// </summary>
        private void ExecuteExitSearchCommand(object obj)
        {
            _viewModel.ExitSearchExecuteAction(false);
        }
        #endregion


    }
}
