using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The file pane's root page: recent archives, pinned folders and the places (accounts). A
    /// name edited in place (a recent archive's, a place's nickname) is taken when its box loses
    /// the focus or on Enter, and dropped on Escape.
    /// </summary>
    public partial class FilePaneRootView : ViewBase
    {
        public FilePaneRootView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The two expand buttons, the expand command's parameter.
        /// </summary>
        public object[] ExpandButtons
        {
            get { return new object[] { CollapsedButton, ExpandButton }; }
        }

        /// <summary>
        /// Makes the page's view model for the pane (it reads the recent archives, places and
        /// pins at once) and hands it the lists it moves the focus between.
        /// </summary>
        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            var viewModel = new FilePaneRootViewModel(filePaneViewModel, AdjustPaneCursor) { Dispatcher = Dispatcher };
            viewModel.ScrollAroundListBox = ScrollAroundListBox;
            viewModel.CloudRootList = CloudRootList;
            viewModel.RecentFilesList = RecentFilesList;
            viewModel.PinFoldersList = PinFoldersList;
            viewModel.CollapsedButton = CollapsedButton;
            viewModel.ExpandButton = ExpandButton;
            viewModel.AddCloudButton = AddCloudButton;
            RecentFilesList.Init(viewModel.InitRecentZipFiles, null, null);
            DataContext = viewModel;
        }

        private void EditTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) => NameEditBox.Shown(sender);

        private void EditTextBox_KeyDown(object sender, KeyEventArgs e) => NameEditBox.KeyDown(sender, e, ((FilePaneRootViewModel)DataContext).EscapeEditTextBoxExecuteAction);

        private void EditTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            var viewModel = (FilePaneRootViewModel)DataContext;
            var recentEntry = textBox.DataContext as WpfRecentEntry;
            if (recentEntry != null && recentEntry.IsEditingNameMode)
                viewModel.DoRenameRecentExecuteAction(recentEntry, textBox);
            var rootEntry = textBox.DataContext as WpfRootPickerEntry;
            if (rootEntry != null && rootEntry.IsEditingNameMode)
                viewModel.DoCloudEditNicknameExecuteAction(rootEntry, textBox);
        }
    }
}
