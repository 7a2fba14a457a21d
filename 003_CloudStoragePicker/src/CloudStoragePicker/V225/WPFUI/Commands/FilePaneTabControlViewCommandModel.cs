/*
 * Groups the six tab-strip commands for data binding; each is created once in the constructor
 * around the same FilePaneTabControlViewModel, so every command acts on the same tabs.
 */
namespace CloudStoragePicker.V225.WPFUI.Commands
{
    #region using
    using System.Windows.Input;
    using CloudStoragePicker.V225.WPFUI.ViewModel;
    using CloudStoragePicker.V225.WPFUI.Model;
    #endregion

    public class FilePaneTabControlViewCommandModel
    {
        #region constructor
        /// <summary>
        /// FilePaneTabControlViewModel builds this lazily in its ViewModelCommands property and
        /// passes itself in. The command properties are only set here, so bindings always see these
        /// same instances.
        /// </summary>
        public FilePaneTabControlViewCommandModel(FilePaneTabControlViewModel viewModel)
        {
            _viewModel = viewModel;
            AddTabCommand = new AddTabCommand(_viewModel);
            RightMoveCommand = new RightMoveCommand(_viewModel);
            LeftMoveCommand = new LeftMoveCommand(_viewModel);
            CloseTabCommand = new CloseTabCommand(_viewModel);
            PinTabCommand = new PinTabCommand(_viewModel);
            UnpinTabCommand = new UnpinTabCommand(_viewModel);
        }
        #endregion

        #region member
        private FilePaneTabControlViewModel _viewModel;
        #endregion

        #region interface
        public ICommand AddTabCommand { get; private set; }
        public ICommand RightMoveCommand { get; private set; }
        public ICommand LeftMoveCommand { get; private set; }
        public ICommand CloseTabCommand { get; private set; }
        public ICommand PinTabCommand { get; private set; }
        public ICommand UnpinTabCommand { get; private set; }
        #endregion
    }   
    
}
