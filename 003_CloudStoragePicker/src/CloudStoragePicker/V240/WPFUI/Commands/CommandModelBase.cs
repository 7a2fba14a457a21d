namespace CloudStoragePicker.V240.WPFUI.Commands
{
    /// <summary>
    /// Base for every command model: holds the view model the commands forward to.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CommandModelBase
    {
        /// <summary>
        /// Derived classes cast this field to their own view model type.
        /// </summary>
        protected ViewModel.ViewModelBase _viewModel;

        internal CommandModelBase(ViewModel.ViewModelBase viewModel)
        {
            _viewModel = viewModel;
        }
    }
}
