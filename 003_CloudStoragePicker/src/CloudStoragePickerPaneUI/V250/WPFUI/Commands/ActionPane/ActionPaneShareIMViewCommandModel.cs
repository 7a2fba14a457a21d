/*
 * Connects the instant-message share view's cancel, share, checkbox and space-key inputs to
 * commands that forward to ActionPaneShareIMViewModel. Commands are built once in the constructor
 * and served by read-only properties. Every can-execute method returns true, so this class never
 * disables an input. Only the service-checkbox command reads its parameter; the others ignore it.
 */
using System;
using System.Reflection;
using System.Windows.Controls;

using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewCommandModel : CommandModelBase
    {
        #region 内部メンバー

        private ModelCommand _clickCancelButtonCommand;
        private ModelCommand _clickShareButtonCommand;
        private ModelCommand _changeServiceCheckBoxCommand;
        private ModelCommand _changeContactCheckBoxCommand;
        private ModelCommand _spaceKeyDownCommand;
        #endregion

        /// <summary>
        /// The view model must be an ActionPaneShareIMViewModel at run time; each execute method
        /// casts with as and calls straight through, so another type leads to a
        /// NullReferenceException on the first input.
        /// </summary>
        public ActionPaneShareIMViewCommandModel(ViewModel.ViewModelBase viewModel)
            : base(viewModel)
        {
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(ExecuteClickShareButton, CanExecuteClickShareButton);
            _changeServiceCheckBoxCommand = new ModelCommand(ExecuteChangeServiceCheckBox, CanExecuteChangeServiceCheckBox);
            _changeContactCheckBoxCommand = new ModelCommand(ExecuteChangeContactCheckBox, CanExecuteChangeContactCheckBox);
            _spaceKeyDownCommand = new ModelCommand(ExecuteSpaceKeyDown, CanExecuteSpaceKeyDown);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand { get { return _clickCancelButtonCommand; } }
        private bool CanExecuteClickCancelButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Cancel is routed to the view model's back action, so cancelling and going back share one
        /// code path.
        /// </summary>
        private void ExecuteClickCancelButton(object parameter)
        {
            (_viewModel as ActionPaneShareIMViewModel).ClickBackButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickShareButtonCommand { get { return _clickShareButtonCommand; } }
        private bool CanExecuteClickShareButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickShareButton(object parameter)
        {
            (_viewModel as ActionPaneShareIMViewModel).ClickShareButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ChangeServiceCheckBoxCommand { get { return _changeServiceCheckBoxCommand; } }
        private bool CanExecuteChangeServiceCheckBox(object parameter)
        {
            return true;
        }

        private void ExecuteChangeServiceCheckBox(object parameter)
        {
            // The parameter must be an object array, or this cast throws InvalidCastException.
            object[] parameters = (object[])parameter;
            // Arrays of any length other than two are ignored, and the checkbox change is then not
            // forwarded.
            if (parameters.Length.Equals(2))
            {
                // Element 0 is taken as the checkbox and element 1 as the list box holding it.
                CheckBox listBoxItem = parameters[0] as CheckBox;
                ListBox listBox = parameters[1] as ListBox;
                // Both casts must succeed; if either element has the wrong type the change is
                // dropped without any error.
                if (listBoxItem != null && listBox != null) {
                    (_viewModel as ActionPaneShareIMViewModel).ChangeServiceCheckBoxAction(listBoxItem, listBox);
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ChangeContactCheckBoxCommand { get { return _changeContactCheckBoxCommand; } }
        private bool CanExecuteChangeContactCheckBox(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The contact checkbox command ignores its parameter; the view model works out which
        /// contacts are checked on its own.
        /// </summary>
        private void ExecuteChangeContactCheckBox(object parameter)
        {
            (_viewModel as ActionPaneShareIMViewModel).ChangeContactCheckBoxAction();
        }

        #region SpaceKeyDown処理

        [Obfuscation(Exclude = true)]
        public ModelCommand SpaceKeyDownCommand { get { return _spaceKeyDownCommand; } }
        private bool CanExecuteSpaceKeyDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The space key is forwarded without the parameter, so the view-model action cannot tell
        /// which element had focus from this call.
        /// </summary>
        private void ExecuteSpaceKeyDown(object parameter)
        {
            (_viewModel as ActionPaneShareIMViewModel).SpaceKeyDownAction();
        }

        #endregion
    }
}
