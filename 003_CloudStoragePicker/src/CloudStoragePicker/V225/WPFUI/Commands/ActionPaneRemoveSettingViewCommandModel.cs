/*
 * Exposes four commands for a remove-settings pane: back, save, select all and a checkbox command,
 * each forwarding to a method on the view model passed to the constructor. All four are created
 * once and served by read-only properties. Only the checkbox command passes its command parameter
 * on; the other three ignore it.
 */
using System.Reflection;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;

namespace CloudStoragePicker.V225.WPFUI.Commands
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	class ActionPaneRemoveSettingViewCommandModel : CommandModelBase
	{
		private ModelCommand _clickBackButtonCommand;
		private ModelCommand _clickSaveButtonCommand;
		private ModelCommand _clickSelectAllButtonCommand;
		private ModelCommand _clickCheckBoxCommand;

		/// <summary>
		/// Expects an ActionPaneRemoveSettingViewModel; every execute handler casts _viewModel with
		/// as, so any other type yields null and throws when a command runs.
		/// </summary>
		public ActionPaneRemoveSettingViewCommandModel(ViewModelBase viewModel) : base(viewModel)
		{
			_clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
			_clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
			_clickSelectAllButtonCommand = new ModelCommand(ExecuteClickSelecteAllButton, CanExecuteClickSelecteAllButton);
			_clickCheckBoxCommand = new ModelCommand(ExecuteClickCheckBox, CanExecuteClickCheckBox);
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
			(_viewModel as ActionPaneRemoveSettingViewModel).ClickBackButtonAction();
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
			(_viewModel as ActionPaneRemoveSettingViewModel).ClickSaveButtonAction();
		}

		[Obfuscation(Exclude = true)]
		public ModelCommand ClickSelectAllButtonCommand
		{
			get { return _clickSelectAllButtonCommand; }
		}

		private bool CanExecuteClickSelecteAllButton(object parameter)
		{
			return true;
		}

		private void ExecuteClickSelecteAllButton(object parameter)
		{
			(_viewModel as ActionPaneRemoveSettingViewModel).ClickSelecteAllButtonAction();
		}

		[Obfuscation(Exclude = true)]
		public ModelCommand ClickCheckBoxCommand
		{
			get { return _clickCheckBoxCommand; }
		}

		/// <summary>
		/// Like the other three, this always reports the command as executable, whatever parameter
		/// it is given.
		/// </summary>
		private bool CanExecuteClickCheckBox(object parameter)
		{
			return true;
		}

		/// <summary>
		/// The parameter is forwarded unchanged to ClickCheckBoxAction, which alone decides what it
		/// means and how to handle a null value.
		/// </summary>
		private void ExecuteClickCheckBox(object parameter)
		{
			(_viewModel as ActionPaneRemoveSettingViewModel).ClickCheckBoxAction(parameter);
		}
	}
}
