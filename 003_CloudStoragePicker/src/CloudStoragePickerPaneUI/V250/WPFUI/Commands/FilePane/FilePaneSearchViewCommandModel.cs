/*
 * Connects the search box of a cloud file pane to a view model seen only through
 * IFilePaneCloudSearchViewModel. It builds four commands (open, search, close and exit) that
 * forward to that interface. Open and close are gated on the view model's button flags, and search
 * first extracts a keyword string from its parameter.
 */
using System.Windows.Controls;

using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane
{
	/// <summary>
	/// CommandModel for FilePane Search view.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class FilePaneSearchViewCommandModel
	{
		/// <summary>
		/// Set once in the constructor; every handler reads flags from this view model and calls
		/// actions on it.
		/// </summary>
		private IFilePaneCloudSearchViewModel _viewModel;

		#region field

		private ModelCommand _openSearchCommand;

		private ModelCommand _clickSearchCommand;

		private ModelCommand _clickSearchCloseCommand;

		private ModelCommand _exitSearchCommand;
		#endregion field


		#region [Constructor/Destructor]

		public FilePaneSearchViewCommandModel(IFilePaneCloudSearchViewModel viewModel)
		{
			this._viewModel = viewModel;
			this._openSearchCommand = new ModelCommand(ExecuteOpenSearch, CanExecuteOpenSearch);
			this._clickSearchCommand = new ModelCommand(ExecuteClickSearch, CanExecuteClickSearch);
			this._clickSearchCloseCommand = new ModelCommand(ExecuteClickSearchClose, CanExecuteClickSearchClose);
			this._exitSearchCommand = new ModelCommand(ExecuteExitSearchCommand, CanExecuteExitSearchCommand);
		}
		#endregion [Constructor/Destructor]


		#region Property

		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand OpenSearchCommand { get { return this._openSearchCommand; } }

		private bool CanExecuteOpenSearch(object arg)
		{
			return true;
		}

		private void ExecuteOpenSearch(object obj)
		{
			// CanExecuteOpenSearch always returns true, so the EnableOpenSearchButton gate lives
			// here, and a disabled button makes the command a silent no-op.
			if (!this._viewModel.EnableOpenSearchButton)
			{
				return;
			}

			this._viewModel.OpenSearchExecuteAction();
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand ClickSearchCommand { get { return this._clickSearchCommand; } }

		private bool CanExecuteClickSearch(object arg)
		{
			return true;
		}

		private void ExecuteClickSearch(object obj)
		{
			// The keyword comes from a DataResource's BindingTarget or directly from a string
			// parameter. For any other case, such as an integer, or a DataResource whose target is
			// not a string, the as-cast leaves it null rather than empty.
			string keyWord = string.Empty;
			DataResource resource = obj as DataResource;
			if (resource != null)
			{
				keyWord = resource.BindingTarget as string;
			}
			else
			{
				keyWord = obj as string;
			}

			this._viewModel.ClickSearchExecuteAction(keyWord, false);
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand ClickSearchCloseCommand { get { return this._clickSearchCloseCommand; } }

		private bool CanExecuteClickSearchClose(object arg)
		{
			// Close is enabled only while IsShowSearchButton is false, so it is available exactly
			// when the search button is not shown.
			return !this._viewModel.IsShowSearchButton;
		}

		private void ExecuteClickSearchClose(object obj)
		{
			this._viewModel.ClickSearchCloseExecuteAction();
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		public ModelCommand ExitSearchCommand { get { return this._exitSearchCommand; } }

		private bool CanExecuteExitSearchCommand(object arg)
		{
			return true;
		}

		private void ExecuteExitSearchCommand(object obj)
		{
			this._viewModel.ExitSearchExecuteAction(false);
		}
		#endregion Property
	}
}
