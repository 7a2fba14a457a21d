/*
 * Turns tab-strip user actions into calls on FilePaneTabControlViewModel. The constructor stores
 * the view model and builds six commands around it, and each property returns its command
 * unchanged. Add, move right and move left ignore their parameter and call the matching
 * parameterless view model action. Close, pin and unpin need to know which tab is meant, so they
 * accept either a WpfTabItem or a DataResource carrying one in BindingTarget, and pass that tab to
 * the view model. Every can-execute method returns true, so none of the commands is ever disabled.
 */
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.Commands.FilePane {
    /// <summary>
    /// Unlike the action-pane command models, this class has no base class and keeps its own typed
    /// view model reference, so forwarding needs no cast.
    /// </summary>
    public class FilePaneTabControlViewCommandModel {
        #region private properties
        /// <summary>
        /// Shared by all six execute methods. It is set once in the constructor and never
        /// reassigned.
        /// </summary>
        private FilePaneTabControlViewModel _viewModel;

        // Command
        private ModelCommand _addTabCommand;
        /// <summary>
        /// The move commands act on whatever the view model treats as the current tab, since they
        /// pass it no tab.
        /// </summary>
        private ModelCommand _rightMoveCommand;
        private ModelCommand _leftMoveCommand;
        /// <summary>
        /// The close, pin and unpin commands, unlike the three above, depend on their command
        /// parameter to pick the tab.
        /// </summary>
        private ModelCommand _closeTabCommand;
        private ModelCommand _pinTabCommand;
        private ModelCommand _unpinTabCommand;
        #endregion

        #region constructor

        /// <summary>
        /// FilePaneTabControlViewCommandModelのコンストラクタ
        /// </summary>
        /// <param name="viewModel">FilePaneTabControlViewModel</param>
        public FilePaneTabControlViewCommandModel(FilePaneTabControlViewModel viewModel) {
            // This is assigned before any command is built. The execute methods use it without a
            // null check, so a null view model passed here fails only when a command first runs.
            _viewModel = viewModel;

            // Each command pairs an execute method with a can-execute method of this instance.
            this._addTabCommand = new ModelCommand(
                this.ExecuteAddTab,
                this.CanExecuteAddTab);
            this._rightMoveCommand = new ModelCommand(
                this.ExecuteRightMove,
                this.CanExecuteRightMove);
            this._leftMoveCommand = new ModelCommand(
                this.ExecuteLeftMove,
                this.CanExecuteLeftMove);
            this._closeTabCommand = new ModelCommand(
                this.ExecuteCloseTab,
                this.CanExecuteCloseTab);
            this._pinTabCommand = new ModelCommand(
                this.ExecutePinTab,
                this.CanExecutePinTab);
            this._unpinTabCommand = new ModelCommand(
                this.ExecuteUnpinTab,
                this.CanExecuteUnpinTab);
        }

        #endregion

        #region Command Methods

        #region AddTab
        /// <summary>
        /// 新規タブ作成のCommandを検証し返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand AddTabCommand {
            // Returns the add-tab command built in the constructor.
            get { return _addTabCommand; }
        }

        /// <summary>
        /// 新規タブ作成コマンドが実行できるか
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanExecuteAddTab(object arg) {
            // Always true, so no tab-count limit is enforced here.
            return true;
        }

        /// <summary>
        /// 新規タブ作成
        /// </summary>
        /// <param name="obj">パラメーター</param>
        private void ExecuteAddTab(object obj) {
            // Adding a tab takes no input from the parameter; the view model decides where the tab
            // goes.
            _viewModel.AddTabExecuteAction();
        }

        #endregion AddTab

        #region RightMove
        /// <summary>
        /// 右に移動のCommandを検証し返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand RightMoveCommand {
            // Returns the move-right command built in the constructor.
            get { return _rightMoveCommand; }
        }

        /// <summary>
        /// 右に移動するコマンドが実行できるか
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanExecuteRightMove(object arg) {
            // Always true, even for the rightmost tab; any boundary handling is left to
            // RightMoveExecuteAction.
            return true;
        }

        /// <summary>
        /// 右に移動
        /// </summary>
        /// <param name="obj">パラメーター</param>
        private void ExecuteRightMove(object obj) {
            // The parameter is ignored; the view model picks the tab to move.
            _viewModel.RightMoveExecuteAction();
        }
        #endregion RightMove

        #region LeftMove
        /// <summary>
        /// 左に移動のCommandを検証し返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand LeftMoveCommand {
            // Returns the move-left command built in the constructor.
            get { return _leftMoveCommand; }
        }

        /// <summary>
        /// 左に移動するコマンドが実行できるか
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanExecuteLeftMove(object arg) {
            // Always true, even for the leftmost tab; any boundary handling is left to
            // LeftMoveExecuteAction.
            return true;
        }

        /// <summary>
        /// 左に移動
        /// </summary>
        /// <param name="obj">パラメーター</param>
        private void ExecuteLeftMove(object obj) {
            // The parameter is ignored here as well.
            _viewModel.LeftMoveExecuteAction();
        }
        #endregion LeftMove

        #region CloseTab
        /// <summary>
        /// 削除のCommandを検証し返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand CloseTabCommand {
            // Returns the close command built in the constructor.
            get { return _closeTabCommand; }
        }

        /// <summary>
        /// 削除コマンドが実行できるか
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanExecuteCloseTab(object arg) {
            // Always true; the real filtering happens in ExecuteCloseTab, which skips parameters
            // it cannot resolve to a tab.
            return true;
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="obj">パラメーター</param>
        private void ExecuteCloseTab(object obj) {
            // The parameter can arrive as the tab item itself or as a DataResource wrapping it.
            // Any other value, including null, fails both pattern checks, and the close is
            // silently skipped.
            if (obj is WpfTabItem wpfTabItem) {
                if (wpfTabItem != null) {
                    _viewModel.CloseTabExecuteAction(wpfTabItem);
                }
            } else if (obj is DataResource objDataResource) {
                if (objDataResource != null) {
                    // A DataResource whose BindingTarget is not a WpfTabItem is ignored too. For
                    // example, a DataResource bound to a plain string closes nothing.
                    if (objDataResource.BindingTarget is WpfTabItem wpfTabItemDataResource) {
                        _viewModel.CloseTabExecuteAction(wpfTabItemDataResource);
                    }
                }
            }
        }
        #endregion CloseTab

        #region PinTab
        /// <summary>
        /// タブをピン留めするコマンド
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand PinTabCommand {
            // Returns the pin command built in the constructor.
            get { return _pinTabCommand; }
        }

        /// <summary>
        /// ピン留めコマンドが実行できるか
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanExecutePinTab(object arg) {
            // Always true, so a tab that is already pinned can still be sent to
            // PinTabExecuteAction.
            return true;
        }


        /// <summary>
        /// Pins the tab named by the parameter, resolved the same way as in ExecuteCloseTab: a
        /// WpfTabItem directly, or the WpfTabItem held in a DataResource's BindingTarget. Every
        /// other value, null included, does nothing.
        /// </summary>
        private void ExecutePinTab(object obj) {
            if (obj is WpfTabItem wpfTabItem) {
                if (wpfTabItem != null) {
                    _viewModel.PinTabExecuteAction(wpfTabItem);
                }
            } else if (obj is DataResource objDataResource) {
                if (objDataResource != null) {
                    if (objDataResource.BindingTarget is WpfTabItem wpfTabItemDataResource) {
                        _viewModel.PinTabExecuteAction(wpfTabItemDataResource);
                    }
                }
            }

        }
        #endregion PinTab

        #region UnpinTab
        /// <summary>
        /// ピン留め中のタブのピン留めを外すコマンド
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand UnpinTabCommand {
            // Returns the unpin command built in the constructor.
            get { return _unpinTabCommand; }
        }

        /// <summary>
        /// ピン留め解除コマンドが実行できるか
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanExecuteUnpinTab(object arg) {
            // Always true, so an unpinned tab can still be sent to UnpinTabExecuteAction.
            return true;
        }

        /// <summary>
        /// ピン留め解除
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteUnpinTab(object obj) {
            // Same two-way resolution as for close and pin: the tab itself, or a DataResource
            // whose BindingTarget is the tab. Anything else leaves the tabs unchanged.
            if (obj is WpfTabItem wpfTabItem) {
                if (wpfTabItem != null) {
                    _viewModel.UnpinTabExecuteAction(wpfTabItem);
                }
            } else if (obj is DataResource objDataResource) {
                if (objDataResource != null) {
                    if (objDataResource.BindingTarget is WpfTabItem wpfTabItemDataResource) {
                        _viewModel.UnpinTabExecuteAction(wpfTabItemDataResource);
                    }
                }
            }
        }
        #endregion UnpinTab

        #endregion
    }
}
