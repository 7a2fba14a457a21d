namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands
{
    /// <summary>
    /// Base of the command models: the view model their commands act on (each derived model casts
    /// it to its own view model type).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CommandModelBase
    {
        protected ViewModel.ViewModelBase _viewModel;

        internal CommandModelBase(ViewModel.ViewModelBase viewModel)
        {
            _viewModel = viewModel;
        }
    }
}
