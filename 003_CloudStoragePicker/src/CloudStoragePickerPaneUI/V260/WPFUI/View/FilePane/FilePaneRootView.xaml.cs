using System;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using WpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntry;

namespace CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane
{
    /// <summary>
    /// The root page of this version's file pane (recent archives, places with their trash, pins);
    /// its commands and edits go to FilePaneRootViewModel, its DataContext.
    /// </summary>
    public partial class FilePaneRootView : FilePaneRootViewBase
    {
        public FilePaneRootView()
        {
            InitializeComponent();
        }

        internal FilePaneRootViewModel ViewModel => DataContext as FilePaneRootViewModel;

        /// <summary>
        /// The page's view model reads the recent archives, places and pins at once; it moves the
        /// focus between the lists and buttons it is handed.
        /// </summary>
        public void InitDataContext(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
        {
            var rootPage = new FilePaneRootViewModel(filePaneViewModel, adjustPaneCursor);
            rootPage.Dispatcher = Dispatcher;
            rootPage.ScrollAroundListBox = RootScrollViewer;
            rootPage.RecentFilesList = RecentFilesList;
            rootPage.CloudRootList = CloudRootList;
            rootPage.QuickAccessList = QuickAccessList;
            rootPage.AddCloudButton = AddCloudButton;
            rootPage.ExpandButton = ExpandButton;
            rootPage.CollapsedButton = CollapsedButton;
            var callback = filePaneViewModel.RootContext.Callback;
            QuickAccessList.Init(rootPage.InitPinEntries, rootPage.InitPinEntries, null, callback);
            RecentFilesList.Init(rootPage.InitRecentZipFiles, rootPage.InitRecentZipFiles, null, callback);
            DataContext = rootPage;
        }

        private void ExpandButton_Click(object sender, System.Windows.RoutedEventArgs e) => ViewModel.ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });

        protected override void EscapeEditBox(TextBox box) => ViewModel.ViewModelCommands.EditTextBoxEscapeCommand.Execute(new DataResource { BindingTarget = box });

        protected override void ReturnEditBox(TextBox box) => ViewModel.ViewModelCommands.EditTextBoxReturnCommand.Execute(new DataResource { BindingTarget = box.DataContext });

        /// <summary>
        /// A recent archive still edited is renamed, a place still edited gets its nickname.
        /// </summary>
        protected override void CommitEditBox(TextBox box)
        {
            var rootEntry = box.DataContext as WpfRootPickerEntry;
            if (box.DataContext is WpfRecentEntry recentEntry && recentEntry.IsEditingNameMode)
                ViewModel.DoRenameRecentExecuteAction(recentEntry, box);
            else if (rootEntry != null && rootEntry.IsEditingNameMode)
                ViewModel.DoCloudEditNicknameExecuteAction(rootEntry, box);
        }
    }
}
