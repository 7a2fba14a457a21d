/*
 * Exposes the tab strip's actions as ModelCommand properties for binding: add, move right, move
 * left, close, pin and unpin. The constructor keeps the FilePaneTabControlViewModel as a typed
 * field, so the Execute methods call it directly without a cast. All CanExecute methods return
 * true. Add and the two move commands pass nothing from their parameter. Close, pin and unpin
 * accept either a WpfTabItem or a DataResource whose BindingTarget is a WpfTabItem, and ignore
 * anything else.
 */
using System.Diagnostics.CodeAnalysis;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using System.Reflection;
namespace CloudStoragePicker.V230.WPFUI.Commands
{
    public class FilePaneTabControlViewCommandModel
    {
        /// <summary>
        /// Set once in the constructor with no null check; a null view model makes each Execute
        /// method throw NullReferenceException when invoked.
        /// </summary>
        FilePaneTabControlViewModel _viewModel;

        ModelCommand _addTabCommand;
        ModelCommand _rightMoveCommand;
        ModelCommand _leftMoveCommand;
        ModelCommand _closeTabCommand;
        ModelCommand _pinTabCommand;
        ModelCommand _unpinTabCommand;

        [SuppressMessage("Microsoft.Design", "CA1062:VALIDATEARGUMENTSOFPUBLICMETHODS")]
        public FilePaneTabControlViewCommandModel(FilePaneTabControlViewModel viewModel)
        {
            _viewModel = viewModel;
            // Each command is created once here and returned as the same instance by its property.
            _addTabCommand = new ModelCommand(ExecuteAddTab, CanExecuteAddTab);
            _rightMoveCommand = new ModelCommand(ExecuteRightMove, CanExecuteRightMove);
            _leftMoveCommand = new ModelCommand(ExecuteLeftMove, CanExecuteLeftMove);
            _closeTabCommand = new ModelCommand(ExecuteCloseTab, CanExecuteCloseTab);
            _pinTabCommand = new ModelCommand(ExecutePinTab, CanExecutePinTab);
            _unpinTabCommand = new ModelCommand(ExecuteUnpinTab, CanExecuteUnpinTab);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand AddTabCommand
        {
            get
            {
                return _addTabCommand;
            }
        }
        bool CanExecuteAddTab(object arg)
        {
            return true;
        }
        /// <summary>
        /// Add, right-move and left-move discard their parameter, so what they act on is up to the
        /// view model.
        /// </summary>
        void ExecuteAddTab(object obj)
        {
            _viewModel.AddTabExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RightMoveCommand
        {
            get
            {
                return _rightMoveCommand;
            }
        }
        bool CanExecuteRightMove(object arg)
        {
            return true;
        }
        void ExecuteRightMove(object obj)
        {
            _viewModel.RightMoveExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand LeftMoveCommand
        {
            get
            {
                return _leftMoveCommand;
            }
        }
        bool CanExecuteLeftMove(object arg)
        {
            return true;
        }
        void ExecuteLeftMove(object obj)
        {
            _viewModel.LeftMoveExecuteAction();
        }


        [Obfuscation(Exclude = true)]
        public ModelCommand CloseTabCommand
        {
            get
            {
                return _closeTabCommand;
            }
        }
        bool CanExecuteCloseTab(object arg)
        {
            return true;
        }
        /// <summary>
        /// Handles two parameter shapes: a WpfTabItem passed directly, or a DataResource wrapping
        /// one in BindingTarget. For example, a DataResource whose BindingTarget is a TextBox
        /// closes nothing, and neither does null.
        /// </summary>
        void ExecuteCloseTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                WpfTabItem item = obj as WpfTabItem;
                if (item != null)
                {
                    _viewModel.CloseTabExecuteAction(item);
                }
            }
            else
            {
                // Reached for any parameter that is not a WpfTabItem, including null. The as-casts
                // yield null for other types, so the checks below end without a call.
                DataResource resource = obj as DataResource;
                if (resource != null)
                {
                    WpfTabItem item = resource.BindingTarget as WpfTabItem;
                    if (item != null)
                    {
                        _viewModel.CloseTabExecuteAction(item);
                    }
                }
            }
        }


        [Obfuscation(Exclude = true)]
        public ModelCommand PinTabCommand
        {
            get
            {
                return _pinTabCommand;
            }
        }
        bool CanExecutePinTab(object arg)
        {
            return true;
        }
        /// <summary>
        /// Same two-shape parameter handling as CloseTab, forwarding the tab to
        /// PinTabExecuteAction.
        /// </summary>
        void ExecutePinTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                WpfTabItem item = obj as WpfTabItem;
                if (item != null)
                {
                    _viewModel.PinTabExecuteAction(item);
                }
            }
            else
            {
                DataResource resource = obj as DataResource;
                if (resource != null)
                {
                    WpfTabItem item = resource.BindingTarget as WpfTabItem;
                    if (item != null)
                    {
                        _viewModel.PinTabExecuteAction(item);
                    }
                }
            }

        }

        [Obfuscation(Exclude = true)]
        public ModelCommand UnpinTabCommand
        {
            get
            {
                return _unpinTabCommand;
            }
        }
        bool CanExecuteUnpinTab(object arg)
        {
            return true;
        }
        /// <summary>
        /// Same two-shape parameter handling as CloseTab, forwarding the tab to
        /// UnpinTabExecuteAction.
        /// </summary>
        void ExecuteUnpinTab(object obj)
        {
            if (obj is WpfTabItem)
            {
                WpfTabItem item = obj as WpfTabItem;
                if (item != null)
                {
                    _viewModel.UnpinTabExecuteAction(item);
                }
            }
            else
            {
                DataResource resource = obj as DataResource;
                if (resource != null)
                {
                    WpfTabItem item = resource.BindingTarget as WpfTabItem;
                    if (item != null)
                    {
                        _viewModel.UnpinTabExecuteAction(item);
                    }
                }
            }
        }
    }
}
