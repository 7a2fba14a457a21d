using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's root page: recent archives, the places (accounts) and the pins, whose
    /// commands and edits go to the page's view model (FilePaneRootViewModel, its DataContext).
    /// </summary>
    public partial class FilePaneRootView : FilePaneRootViewBase
    {
        public FilePaneRootView()
        {
            InitializeComponent();
        }

        internal FilePaneRootViewModel ViewModel
        {
            get { return DataContext as FilePaneRootViewModel; }
        }

        /// <summary>
        /// Makes the page's view model for the pane (it reads the recent archives, places and pins
        /// at once) and hands it the lists and buttons it moves the focus between.
        /// </summary>
        public void InitDataContext(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
        {
            var viewModel = new FilePaneRootViewModel(filePaneViewModel, adjustPaneCursor)
            {
                Dispatcher = Dispatcher,
                ScrollAroundListBox = RootScrollViewer,
                CloudRootList = CloudRootList,
                RecentFilesList = RecentFilesList,
                QuickAccessList = QuickAccessList,
                CollapsedButton = CollapsedButton,
                ExpandButton = ExpandButton,
                AddCloudButton = AddCloudButton,
            };
            RecentFilesList.Init(viewModel.InitRecentZipFiles, viewModel.InitRecentZipFiles, null, filePaneViewModel.RootContext.Callback);
            QuickAccessList.Init(viewModel.InitPinEntries, viewModel.InitPinEntries, null, filePaneViewModel.RootContext.Callback);
            DataContext = viewModel;
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });
        }

        protected override void EscapeEditBox(TextBox box)
        {
            ViewModel.ViewModelCommands.EditTextBoxEscapeCommand.Execute(new DataResource { BindingTarget = box });
        }

        protected override void ReturnEditBox(TextBox box)
        {
            ViewModel.ViewModelCommands.EditTextBoxReturnCommand.Execute(new DataResource { BindingTarget = box.DataContext });
        }

        protected override void CommitEditBox(TextBox box)
        {
            var recentEntry = box.DataContext as WpfRecentEntry;
            var rootEntry = box.DataContext as WpfRootPickerEntry;
            if (recentEntry != null && recentEntry.IsEditingNameMode)
                ViewModel.DoRenameRecentExecuteAction(recentEntry, box);
            else if (rootEntry != null && rootEntry.IsEditingNameMode)
                ViewModel.DoCloudEditNicknameExecuteAction(rootEntry, box);
        }
    }
}
