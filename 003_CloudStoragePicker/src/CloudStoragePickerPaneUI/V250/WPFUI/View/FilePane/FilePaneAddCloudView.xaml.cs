using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's add-cloud page: the providers not on the pane yet; choosing one signs in
    /// (when needed) and shows it on the root page (FilePaneAddCloudViewModel, its DataContext).
    /// </summary>
    public partial class FilePaneAddCloudView : Page
    {
        public FilePaneAddCloudView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page goes back without an animation: the handler runs at once.
        /// </summary>
        public void InitDataContext(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
        {
            DataContext = new FilePaneAddCloudViewModel(filePaneViewModel, adjustPaneCursor, (animate, done) => done(this, EventArgs.Empty)) { Dispatcher = Dispatcher };
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            ((FilePaneAddCloudViewModel)DataContext).ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });
        }
    }
}
