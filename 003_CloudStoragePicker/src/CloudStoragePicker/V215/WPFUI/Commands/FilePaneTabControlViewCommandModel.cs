/*
 * Exposes six tab-strip commands (add, move right, move left, close, pin and unpin) that forward
 * to the FilePaneTabControlViewModel given to the constructor. Every command is created once in
 * the constructor, so each property returns the same instance on every read. Each can-execute
 * callback returns true, so nothing here ever disables a bound control. Close, pin and unpin
 * accept either a WpfTabItem itself or a DataResource whose BindingTarget is a WpfTabItem. Any
 * other parameter does nothing.
 */
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.ViewModel;
using System.Reflection;

namespace CloudStoragePicker.V215.WPFUI.Commands
{
    public class FilePaneTabControlViewCommandModel
    {
        /// <summary>
        /// Kept for the object's lifetime and never checked for null; a null view model would only
        /// fail when a command executes.
        /// </summary>
        private FilePaneTabControlViewModel _viewModel;
        private ModelCommand _addTabCommand;
        private ModelCommand _rightMoveCommand;
        private ModelCommand _leftMoveCommand;
        private ModelCommand _closeTabCommand;
        private ModelCommand _pinTabCommand;
        private ModelCommand _unpinTabCommand;

        #region ViewModelを引数にとるコンストラクター
        public FilePaneTabControlViewCommandModel(FilePaneTabControlViewModel viewModel)
        {
            this._viewModel = viewModel;
            this._addTabCommand = new ModelCommand(this.ExecuteAddTab, this.CanExecuteAddTab);
            this._rightMoveCommand = new ModelCommand(this.ExecuteRightMove, this.CanExecuteRightMove);
            this._leftMoveCommand = new ModelCommand(this.ExecuteLeftMove, this.CanExecuteLeftMove);
            this._closeTabCommand = new ModelCommand(this.ExecuteCloseTab, this.CanExecuteCloseTab);
            this._pinTabCommand = new ModelCommand(this.ExecutePinTab, this.CanExecutePinTab);
            this._unpinTabCommand = new ModelCommand(this.ExecuteUnpinTab, this.CanExecuteUnpinTab);
        }
        #endregion

        #region AddTab Commandを呼び出す
        [Obfuscation(Exclude = true)]
        public ModelCommand AddTabCommand
        {
            get
            {
                return this._addTabCommand;
            }
        }

        /// <summary>
        /// Always true, so the add button stays enabled; any limit on adding tabs is left to
        /// AddTabExecuteAction.
        /// </summary>
        private bool CanExecuteAddTab(object arg)
        {
            return true;
        }

        private void ExecuteAddTab(object obj)
        {
            this._viewModel.AddTabExecuteAction();
        }

        #endregion

        #region RightMove Commandを呼び出す
        [Obfuscation(Exclude = true)]
        public ModelCommand RightMoveCommand
        {
            get
            {
                return this._rightMoveCommand;
            }
        }

        /// <summary>
        /// Always true even at the last tab; whether a move is possible is decided inside
        /// RightMoveExecuteAction.
        /// </summary>
        private bool CanExecuteRightMove(object arg)
        {
            return true;
        }

        private void ExecuteRightMove(object obj)
        {
            this._viewModel.RightMoveExecuteAction();
        }

        #endregion

        #region LeftMove Commandを呼び出す
        [Obfuscation(Exclude = true)]
        public ModelCommand LeftMoveCommand
        {
            get
            {
                return this._leftMoveCommand;
            }
        }

        /// <summary>
        /// Always true even at the first tab; the edge case is left to LeftMoveExecuteAction.
        /// </summary>
        private bool CanExecuteLeftMove(object arg)
        {
            return true;
        }

        private void ExecuteLeftMove(object obj)
        {
            this._viewModel.LeftMoveExecuteAction();
        }

        #endregion

        #region CloseTab Commandを呼び出す
        [Obfuscation(Exclude = true)]
        public ModelCommand CloseTabCommand
        {
            get
            {
                return this._closeTabCommand;
            }
        }

        private bool CanExecuteCloseTab(object arg)
        {
            return true;
        }

        private void ExecuteCloseTab(object obj)
        {
            // A WpfTabItem passed directly is handled first and returns, so the DataResource route
            // below runs only for other parameter types.
            if (obj is WpfTabItem)
            {
                WpfTabItem tabItem = obj as WpfTabItem;
                if (tabItem is null)
                {
                    return;
                }

                this._viewModel.CloseTabExecuteAction(tabItem);
                return;
            }

            // TabItem
            DataResource dataResource = obj as DataResource;
            // A parameter that is neither a WpfTabItem nor a DataResource, null included, ends the
            // command with no effect.
            if (dataResource is null) return;

            // Covers bindings that expose the tab through BindingTarget instead of passing it; a
            // target of any other type is ignored.
            WpfTabItem itemTab = dataResource.BindingTarget as WpfTabItem;
            if (itemTab is null) return;

            this._viewModel.CloseTabExecuteAction(itemTab);
        }

        #endregion

        #region PinTab Commandを呼び出す
        [Obfuscation(Exclude = true)]
        public ModelCommand PinTabCommand
        {
            get
            {
                return this._pinTabCommand;
            }
        }

        private bool CanExecutePinTab(object arg)
        {
            return true;
        }

        /// <summary>
        /// Resolves the tab the same two ways as ExecuteCloseTab, first a direct WpfTabItem, then a
        /// DataResource's BindingTarget, and passes it to PinTabExecuteAction.
        /// </summary>
        private void ExecutePinTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                WpfTabItem tabItem = obj as WpfTabItem;
                if (tabItem is null)
                {
                    return;
                }

                this._viewModel.PinTabExecuteAction(tabItem);
                return;
            }

            // TabItem
            DataResource dataResource = obj as DataResource;
            // No DataResource, for example a null parameter, means there is no tab to pin, so the
            // command quietly returns.
            if (dataResource is null)
            {
                return;
            }

            WpfTabItem itemTab = dataResource.BindingTarget as WpfTabItem;
            if (itemTab is null)
            {
                return;
            }

            this._viewModel.PinTabExecuteAction(itemTab);
        }
        #endregion

        #region UnpinTab Commandを呼び出す
        [Obfuscation(Exclude = true)]
        public ModelCommand UnpinTabCommand
        {
            get
            {
                return this._unpinTabCommand;
            }
        }

        private bool CanExecuteUnpinTab(object arg)
        {
            return true;
        }

        /// <summary>
        /// Mirrors ExecutePinTab, resolving the tab directly or through a DataResource, but calls
        /// UnpinTabExecuteAction instead.
        /// </summary>
        private void ExecuteUnpinTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                WpfTabItem tabItem = obj as WpfTabItem;
                if (tabItem is null)
                {
                    return;
                }

                this._viewModel.UnpinTabExecuteAction(tabItem);
                return;
            }

            // TabItem
            DataResource dataResource = obj as DataResource;
            if (dataResource is null)
            {
                return;
            }

            // The binding target must itself be a WpfTabItem; otherwise unpinning is skipped
            // without error.
            WpfTabItem itemTab = dataResource.BindingTarget as WpfTabItem;
            if (itemTab is null)
            {
                return;
            }

            this._viewModel.UnpinTabExecuteAction(itemTab);
        }
        #endregion
    }
}
