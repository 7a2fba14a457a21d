/*
 * Exposes cancel and save button commands for a PDF-settings pane, passing each click to the view
 * model supplied at construction. Both commands are created once there and then served by
 * read-only properties.
 */
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System.Reflection;
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;

namespace CloudStoragePicker.V225.WPFUI.Commands
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	class ActionPanePDFSettingViewCommandModel : CommandModelBase
	{
		private ModelCommand _clickCancelButtonCommand;
		private ModelCommand _clickSaveButtonCommand;
		/// <summary>
		/// The argument must be an ActionPanePDFSettingViewModel, since each handler casts with as
		/// and a different type yields null at the moment a command runs.
		/// </summary>
		public ActionPanePDFSettingViewCommandModel(ViewModelBase viewModel) : base(viewModel)
		{
			_clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
			_clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
		}

		[Obfuscation(Exclude = true)]
		public ModelCommand ClickCancelButtonCommand
		{
			get { return _clickCancelButtonCommand; }
		}

		private bool CanExecuteClickCancelButton(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Cancel reuses the view model's back action, so cancelling and going back share one code
		/// path; the parameter is ignored.
		/// </summary>
		private void ExecuteClickCancelButton(object parameter)
		{
			(_viewModel as ActionPanePDFSettingViewModel).ClickBackButtonAction();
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
			(_viewModel as ActionPanePDFSettingViewModel).ClickSaveButtonAction();
		}
	}
}
