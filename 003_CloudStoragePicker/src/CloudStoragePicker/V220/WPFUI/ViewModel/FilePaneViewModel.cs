namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The file pane as a whole: the context its pages share and the pane's own layout calls to
    /// the host. (The navigation between the pane's pages lives with the pages, which are in no
    /// part yet.)
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModel : ViewModelBase
    {
        public FilePaneViewModel(WpfFileRootContext rootContext)
        {
            RootContext = rootContext;
        }

        public WpfFileRootContext RootContext { get; private set; }

        /// <summary>
        /// Asks the host to split its width between the file pane and the rest (divide) or to
        /// give the pane its normal width.
        /// </summary>
        public void SetDivideWidthMode(bool divide)
        {
            RootContext.Callback.OnFilePaneDivideWidth(divide);
        }
    }
}
