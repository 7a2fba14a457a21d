/*
 * Wraps tab actions (add, move right, move left, close, pin, unpin) as ModelCommand properties,
 * each forwarding to the FilePaneTabControlViewModel passed to the constructor and held in
 * _viewModel. Every CanExecute predicate returns true, so none of these commands is ever disabled
 * by this class. Add and the two move commands ignore their parameter. Close, pin and unpin
 * resolve a WpfTabItem either from the parameter itself or from the BindingTarget of a
 * DataResource, and ignore anything else.
 */
using System.Reflection;

using CloudStoragePicker.V225.WPFUI.Commands;
using System.Windows.Controls;
using System.Windows;
using CloudStoragePicker.V225.WPFUI.Model;

using CloudStoragePicker.V225.WPFUI.ViewModel;

namespace CloudStoragePicker.V225.WPFUI.Commands
{
    public class FilePaneTabControlViewCommandModel
    {

        /// <summary>
        /// Typed as the concrete view model, so unlike the root pane commands no cast is needed; it
        /// is not checked for null, and a null value fails only when a command runs.
        /// </summary>
        private FilePaneTabControlViewModel _viewModel;

        private ModelCommand _addTabCommand;
        private ModelCommand _rightMoveCommand;
        private ModelCommand _leftMoveCommand;
        private ModelCommand _closeTabCommand;
        private ModelCommand _pinTabCommand;
        private ModelCommand _unpinTabCommand;


        public FilePaneTabControlViewCommandModel(FilePaneTabControlViewModel viewModel)
        {
            _viewModel = viewModel;


            // Each command pairs its execute method with an always-true predicate; none depends on
            // another, so their order does not matter.
            _addTabCommand = new ModelCommand(ExecuteAddTab, CanExecuteAddTab);
            _rightMoveCommand = new ModelCommand(ExecuteRightMove, CanExecuteRightMove);
            _leftMoveCommand = new ModelCommand(ExecuteLeftMove, CanExecuteLeftMove);

            _closeTabCommand = new ModelCommand(ExecuteCloseTab, CanExecuteCloseTab);

            _pinTabCommand = new ModelCommand(ExecutePinTab, CanExecutePinTab);
            _unpinTabCommand = new ModelCommand(ExecuteUnpinTab, CanExecuteUnpinTab);
        }

        #region Command実装

        [Obfuscation(Exclude = true)]
        public ModelCommand AddTabCommand
        {
            get { return _addTabCommand; }
        }
        private bool CanExecuteAddTab(object arg)
        {
            return true;
        }

        /// <summary>
        /// The argument is ignored.
        /// </summary>
        private void ExecuteAddTab(object obj)
        {
            _viewModel.AddTabExecuteAction();
        }


        [Obfuscation(Exclude = true)]
        public ModelCommand RightMoveCommand
        {
            get { return _rightMoveCommand; }
        }
        private bool CanExecuteRightMove(object arg)
        {
            return true;
        }

        /// <summary>
        /// Both move commands take no tab parameter and rely only on view model state.
        /// </summary>
        private void ExecuteRightMove(object obj)
        {
            _viewModel.RightMoveExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand LeftMoveCommand
        {
            get { return _leftMoveCommand; }
        }
        private bool CanExecuteLeftMove(object arg)
        {
            return true;
        }

        private void ExecuteLeftMove(object obj)
        {
            _viewModel.LeftMoveExecuteAction();
        }


        [Obfuscation(Exclude = true)]
        public ModelCommand CloseTabCommand
        {
            get { return _closeTabCommand; }
        }

        private bool CanExecuteCloseTab(object arg)
        {
            return true;
        }

        private void ExecuteCloseTab(object obj)
        {
            // Two parameter shapes are accepted: a WpfTabItem passed directly, or a DataResource
            // whose BindingTarget is a WpfTabItem. For example, a DataResource pointing at a
            // TextBox, or a null parameter, falls through both branches and no tab is closed.
            if (obj is WpfTabItem)
            {
                WpfTabItem tabItem = obj as WpfTabItem;
                if (tabItem != null)
                {
                    _viewModel.CloseTabExecuteAction(tabItem);
                }
            }
            else
            {
                DataResource dr = obj as DataResource;
                if (dr != null)
                {
                    WpfTabItem tabItem = dr.BindingTarget as WpfTabItem;
                    if (tabItem != null)
                    {
                        _viewModel.CloseTabExecuteAction(tabItem);
                    }
                }
            }
        }


        [Obfuscation(Exclude = true)]
        public ModelCommand PinTabCommand
        {
            get { return _pinTabCommand; }
        }

        private bool CanExecutePinTab(object arg)
        {
            return true;
        }

        private void ExecutePinTab(object obj)
        {
            // Same two-shape resolution as ExecuteCloseTab, ending in PinTabExecuteAction.
            if (obj is WpfTabItem)
            {
                WpfTabItem tabItem = obj as WpfTabItem;
                if (tabItem != null)
                {
                    _viewModel.PinTabExecuteAction(tabItem);
                }
            }
            else
            {
                DataResource dr = obj as DataResource;
                if (dr != null)
                {
                    WpfTabItem tabItem = dr.BindingTarget as WpfTabItem;
                    if (tabItem != null)
                    {
                        _viewModel.PinTabExecuteAction(tabItem);
                    }
                }
            }
        }


        [Obfuscation(Exclude = true)]
        public ModelCommand UnpinTabCommand
        {
            get { return _unpinTabCommand; }
        }

        private bool CanExecuteUnpinTab(object arg)
        {
            return true;
        }

        private void ExecuteUnpinTab(object obj)
        {
            // Same two-shape resolution as ExecuteCloseTab, ending in UnpinTabExecuteAction; any
            // other parameter is ignored.
            if (obj is WpfTabItem)
            {
                WpfTabItem tabItem = obj as WpfTabItem;
                if (tabItem != null)
                {
                    _viewModel.UnpinTabExecuteAction(tabItem);
                }
            }
            else
            {
                DataResource dr = obj as DataResource;
                if (dr != null)
                {
                    WpfTabItem tabItem = dr.BindingTarget as WpfTabItem;
                    if (tabItem != null)
                    {
                        _viewModel.UnpinTabExecuteAction(tabItem);
                    }
                }
            }
        }


        #endregion

    }
}
