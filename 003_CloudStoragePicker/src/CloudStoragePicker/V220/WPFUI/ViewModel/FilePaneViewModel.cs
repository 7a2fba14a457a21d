using System;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The file pane as a whole (FilePaneViewModelCore: the context its pages share and where the pane
    /// is, the page host asked through NavigationRequested), with its tabs and the pane's layout calls
    /// to the host.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneViewModel : CloudStoragePickerPaneUI.FilePaneViewModelCore<WpfFileRootContext>
    {
        public FilePaneViewModel(WpfFileRootContext rootContext)
            : base(rootContext)
        {
        }

        /// <summary>
        /// The pane's tabs (each with the frame of its pages); set by the pane's view.
        /// </summary>
        public FilePaneTabControlViewModel TabControlViewModel { get; set; }

        public Model.WpfTabItem GetCurrentTabItem()
        {
            return TabControlViewModel == null ? null : TabControlViewModel.GetCurrentTabItem();
        }

        /// <summary>
        /// The tab whose frame shows the page of the view model; null when none does.
        /// </summary>
        public Model.WpfTabItem GetRelatedTabItem(object pageViewModel)
        {
            if (TabControlViewModel == null)
                return null;
            foreach (var tab in TabControlViewModel.Tabs)
            {
                var frame = TabControlViewModel.GetFrameFromTabItem(tab);
                var page = frame == null ? null : frame.Content as System.Windows.FrameworkElement;
                if (page != null && page.DataContext == pageViewModel)
                    return tab;
            }
            return null;
        }

        /// <summary>
        /// The host's preview shows nothing until an entry is chosen again.
        /// </summary>
        public void ResetPreviewItem()
        {
            RootContext.Callback.PreviewHandlerPath(null);
        }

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
