/*
 * Exposes back and save button commands for a convert-settings pane, each forwarding a click to
 * the matching method on the view model given to the constructor. Both commands are built once in
 * the constructor and returned by read-only properties, so callers get the same instance for the
 * object's lifetime.
 */
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System.Reflection;
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;

namespace CloudStoragePicker.V225.WPFUI.Commands
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	class ActionPaneConvertSettingViewCommandModel : CommandModelBase
	{
		private ModelCommand _clickBackButtonCommand;
		private ModelCommand _clickSaveButtonCommand;
		/// <summary>
		/// The view model must be an ActionPaneConvertSettingViewModel, because each execute
		/// handler casts _viewModel to that type with as and would call a method on null otherwise.
		/// </summary>
		public ActionPaneConvertSettingViewCommandModel(ViewModelBase viewModel) : base(viewModel)
		{
			_clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
			_clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
		}

		[Obfuscation(Exclude = true)]
		public ModelCommand ClickBackButtonCommand
		{
			get { return _clickBackButtonCommand; }
		}

		private bool CanExecuteClickBackButton(object parameter)
		{
			return true;
		}

		private void ExecuteClickBackButton(object parameter)
		{
			(_viewModel as ActionPaneConvertSettingViewModel).ClickBackButtonAction();
		}

		[Obfuscation(Exclude = true)]
		public ModelCommand ClickSaveButtonCommand
		{
			get { return _clickSaveButtonCommand; }
		}

		private bool CanExecuteClickSaveButton(object parameter)
		{
			return true;
		}

		private void ExecuteClickSaveButton(object parameter)
		{
			(_viewModel as ActionPaneConvertSettingViewModel).ClickSaveButtonAction();
		}
	}
}
