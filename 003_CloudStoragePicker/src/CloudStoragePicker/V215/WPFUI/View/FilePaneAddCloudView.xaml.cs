using System;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.View
{
    /// <summary>
    /// The file pane's add-cloud page: the providers not shown on the root page; picking one signs
    /// it in and shows it there.
    /// </summary>
    public partial class FilePaneAddCloudView : ViewBase
    {
        public FilePaneAddCloudView()
        {
            InitializeComponent();
        }

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            DataContext = new FilePaneAddCloudViewModel(filePaneViewModel, AdjustPaneCursor, BackAnimation);
        }

        private void BackAnimation(bool isAnimated, EventHandler navigateBack)
        {
            SlideAnimation(isAnimated, navigateBack, false, FilePaneAddCloudGrid);
        }
    }
}
