/*
 * Exposes the add, move-left, move-right, close, pin and unpin commands that the tab strip binds
 * to, each forwarding to the FilePaneTabControlViewModel given at construction. The add and move
 * commands ignore their parameter. Close, pin and unpin need a WpfTabItem, taken either directly
 * or from the BindingTarget of a DataResource, and do nothing for any other input. Every
 * can-execute predicate returns true, so this class never disables a command.
 */
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    public class FilePaneTabControlViewCommandModel
    {
        /// <summary>
        /// Typed as FilePaneTabControlViewModel, so the handlers call it without the casts the root
        /// command model needs. It is assigned only in the constructor and not checked for null, so
        /// a null view model makes every execute throw NullReferenceException.
        /// </summary>
        private FilePaneTabControlViewModel _viewModel;
        public FilePaneTabControlViewCommandModel(FilePaneTabControlViewModel viewModel)
        {
            _viewModel = viewModel;
            _addTabCommand = new ModelCommand(ExecuteAddTab, CanExecuteAddTab);
            _rightMoveCommand = new ModelCommand(ExecuteRightMove, CanExecuteRightMove);
            _leftMoveCommand = new ModelCommand(ExecuteLeftMove, CanExecuteLeftMove);
            _closeTabCommand = new ModelCommand(ExecuteCloseTab, CanExecuteCloseTab);
            _pinTabCommand = new ModelCommand(ExecutePinTab, CanExecutePinTab);
            _unpinTabCommand = new ModelCommand(ExecuteUnpinTab, CanExecuteUnpinTab);
        }

        #region 탭 추가 버튼
        private ModelCommand _addTabCommand;
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand AddTabCommand
        {
            get
            {
                return _addTabCommand;
            }
        }

        /// <summary>
        /// Returns true for any parameter; no tab count is checked here.
        /// </summary>
        private bool CanExecuteAddTab(object arg)
        {
            return true;
        }

        private void ExecuteAddTab(object obj)
        {
            _viewModel.AddTabExecuteAction();
        }
        #endregion


        #region 탭 이동 버튼(오른쪽)
        private ModelCommand _rightMoveCommand;
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand RightMoveCommand
        {
            get
            {
                return _rightMoveCommand;
            }
        }

        private bool CanExecuteRightMove(object arg)
        {
            return true;
        }

        /// <summary>
        /// Moves take no parameter: RightMoveExecuteAction and LeftMoveExecuteAction are not told
        /// which tab to move, and nothing here stops a move at either end of the strip.
        /// </summary>
        private void ExecuteRightMove(object obj)
        {
            _viewModel.RightMoveExecuteAction();
        }
        #endregion


        #region 탭 이동 버튼(왼쪽)
        private ModelCommand _leftMoveCommand;
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand LeftMoveCommand
        {
            get
            {
                return _leftMoveCommand;
            }
        }

        private bool CanExecuteLeftMove(object arg)
        {
            return true;
        }

        private void ExecuteLeftMove(object obj)
        {
            _viewModel.LeftMoveExecuteAction();
        }
        #endregion


        #region 탭 닫기 버튼
        private ModelCommand _closeTabCommand;
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand CloseTabCommand
        {
            get
            {
                return _closeTabCommand;
            }
        }

        private bool CanExecuteCloseTab(object arg)
        {
            return true;
        }

        /// <summary>
        /// Accepts two parameter shapes: a WpfTabItem passed directly, or a DataResource that wraps
        /// one in BindingTarget. The direct case is tested first. A DataResource whose target is
        /// not a WpfTabItem, or any other object or null, returns without closing anything.
        /// </summary>
        private void ExecuteCloseTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                var param = obj as WpfTabItem;
                if (param != null)
                    _viewModel.CloseTabExecuteAction(param);
            }
            else
            {
                var pair = obj as DataResource;
                if (pair == null)
                    return;
                // Unwraps the tab from the DataResource; a target of another type is dropped
                // silently.
                var tempTabItem = pair.BindingTarget as WpfTabItem;
                if (tempTabItem != null)
                    _viewModel.CloseTabExecuteAction(tempTabItem);
            }
        }
        #endregion


        #region 탭 핀하기 버튼
        private ModelCommand _pinTabCommand;
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand PinTabCommand
        {
            get
            {
                return _pinTabCommand;
            }
        }

        private bool CanExecutePinTab(object arg)
        {
            return true;
        }

        /// <summary>
        /// Accepts the same two parameter shapes as the close handler; the resolved tab goes to
        /// PinTabExecuteAction.
        /// </summary>
        private void ExecutePinTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                var param = obj as WpfTabItem;
                if (param != null)
                    _viewModel.PinTabExecuteAction(param);
            }
            else
            {
                var pair = obj as DataResource;
                if (pair == null)
                    return;
                var tempTabItem = pair.BindingTarget as WpfTabItem;
                if (tempTabItem != null)
                    _viewModel.PinTabExecuteAction(tempTabItem);
            }
        }
        #endregion


        #region 탭 핀 해제 버튼
        private ModelCommand _unpinTabCommand;
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand UnpinTabCommand
        {
            get
            {
                return _unpinTabCommand;
            }
        }

        private bool CanExecuteUnpinTab(object arg)
        {
            return true;
        }

        /// <summary>
        /// Mirrors the pin handler and ends in UnpinTabExecuteAction, for a tab given directly or
        /// wrapped in a DataResource.
        /// </summary>
        private void ExecuteUnpinTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                var param = obj as WpfTabItem;
                if (param != null)
                    _viewModel.UnpinTabExecuteAction(param);
            }
            else
            {
                var pair = obj as DataResource;
                if (pair == null)
                    return;
                var tempTabItem = pair.BindingTarget as WpfTabItem;
                if (tempTabItem != null)
                    _viewModel.UnpinTabExecuteAction(tempTabItem);
            }
        }
        #endregion
    }
}
