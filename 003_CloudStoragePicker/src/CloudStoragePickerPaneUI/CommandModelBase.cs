namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the command models: holds the view model whose actions the commands run.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CommandModelBase
    {
        /// <summary>
        /// Derived classes cast this field to their own view model type.
        /// </summary>
        protected ViewModelBase _viewModel;

        internal CommandModelBase(ViewModelBase viewModel)
        {
            _viewModel = viewModel;
        }
    }
}
