/*
 * Exposes four bindable commands that forward user actions to a FilePaneAddCloudViewModel. Each
 * command is built once in the constructor from an execute handler and a can-execute handler, and
 * is then returned by a read-only property. Every can-execute handler returns true, so none of the
 * commands is ever disabled. The handlers cast the stored view model and pass along only
 * parameters of the expected shape.
 */
using System.Reflection;
using System.Windows.Controls;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.Commands
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class FilePaneAddCloudViewCommandModel : CommandModelBase
    {
        private ModelCommand _clickBackCommand;
        private ModelCommand _backFilePaneRootViewCommand;
        private ModelCommand _clickCloudCommand;
        private ModelCommand _expandPaneCommand;
        
        /// <summary>
        /// The handlers cast _viewModel to FilePaneAddCloudViewModel, so the instance passed here
        /// is expected to be that type.
        /// </summary>
        public FilePaneAddCloudViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            // Creating the commands here lets bindings see the same instances for the object's
            // whole lifetime.
            _clickBackCommand = new ModelCommand(ExecuteClickBack, CanExecuteClickBack);
            _backFilePaneRootViewCommand = new ModelCommand(ExecuteBackFilePaneRootView, CanExecuteBackFilePaneRootView);
            _clickCloudCommand = new ModelCommand(ExecuteClickCloud, CanExecuteClickCloud);
            _expandPaneCommand = new ModelCommand(ExecuteExpandPane, CanExecuteExpandPane);
            return;
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickBackCommand
        {
            get { return _clickBackCommand; }
        }
        bool CanExecuteClickBack(object arg)
        {
            return true;
        }
        void ExecuteClickBack(object obj)
        {
            FilePaneAddCloudViewModel vm = _viewModel as FilePaneAddCloudViewModel;
            vm.BackButtonExecuteAction();
            return;
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand BackFilePaneRootViewCommand
        {
            get { return _backFilePaneRootViewCommand; }
        }
        bool CanExecuteBackFilePaneRootView(object arg)
        {
            return true;
        }
        /// <summary>
        /// Calls the same action as ExecuteClickBack, so both back commands behave identically.
        /// </summary>
        void ExecuteBackFilePaneRootView(object obj)
        {
            FilePaneAddCloudViewModel vm = _viewModel as FilePaneAddCloudViewModel;
            vm.BackButtonExecuteAction();
            return;
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCloudCommand
        {
            get { return _clickCloudCommand; }
        }
        bool CanExecuteClickCloud(object arg)
        {
            return true;
        }
        void ExecuteClickCloud(object obj)
        {
            // A null parameter or one that is not a WpfRootPickerEntry is ignored, and no action
            // runs.
            WpfRootPickerEntry selectClou2 = obj as WpfRootPickerEntry;
            if (selectClou2 != null)
            {
                FilePaneAddCloudViewModel vm = _viewModel as FilePaneAddCloudViewModel;
                vm.CloudButtonExecuteAction(selectClou2);
            }
        }

        public ModelCommand ExpandPaneCommand
        {
            get { return _expandPaneCommand; }
        }
        bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }
        void ExecuteExpandPane(object parameter)
        {
            // A direct cast is used, so the parameter must be an object array.
            object[] parameters = (object[])parameter;
            // Only a two-element array is handled, for example [dragButton, expandButton]; any
            // other length does nothing.
            if (parameters.Length == 2)
            {
                DragHilightButton dragButton = parameters[0] as DragHilightButton;
                Button expandButton = parameters[1] as Button;
                // Both elements must match their expected types, the first a DragHilightButton and
                // the second a Button, or nothing is forwarded.
                if(dragButton != null & expandButton != null)
                {
                    FilePaneAddCloudViewModel vm = _viewModel as FilePaneAddCloudViewModel;
                    vm.ExpandFilePaneExecuteAction(dragButton, expandButton);
                }
            }
        }
    }
}
