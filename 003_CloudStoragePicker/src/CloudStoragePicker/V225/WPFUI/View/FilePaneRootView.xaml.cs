using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using WpfRecentEntry = CloudStoragePicker.V230.WPFUI.Model.WpfRecentEntry;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// The root page of V225's file pane: recent archives (open, rename, copy/move, delete,
    /// remove, properties), pinned folders and the places (open, sign in and out, nickname,
    /// remove; add one). A name edited in place is kept on Enter or when its box loses the
    /// focus, and dropped on Escape.
    /// </summary>
    public partial class FilePaneRootView : ViewBase
    {
        public FilePaneRootView()
        {
            InitializeComponent();
            CollapsedButton.CommandParameter = ExpandButton.CommandParameter = new object[] { CollapsedButton, ExpandButton };
        }

        private FilePaneRootViewModel Page => (FilePaneRootViewModel)DataContext;

        /// <summary>
        /// The page's view model for the pane, given the lists it moves the focus between.
        /// </summary>
        public void InitDataContext(FilePaneViewModel pane)
        {
            DataContext = new FilePaneRootViewModel(pane, AdjustPaneCursor)
            {
                Dispatcher = Dispatcher,
                ScrollAroundListBox = ScrollAroundListBox,
                CloudRootList = CloudRootList,
                RecentFilesList = RecentFilesList,
                PinFoldersList = PinFoldersList,
                CollapsedButton = CollapsedButton,
                ExpandButton = ExpandButton,
                AddCloudButton = AddCloudButton,
            };
            RecentFilesList.Init(Page.InitRecentZipFiles, null, null);
        }

        private void NameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) => NameEditBox.Shown(sender);

        private void NameBox_KeyDown(object sender, KeyEventArgs e) => NameEditBox.KeyDown(sender, e, Page.EscapeEditTextBoxExecuteAction);

        private void NameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var box = (TextBox)sender;
            if (box.DataContext is WpfRecentEntry recent && recent.IsEditingNameMode)
                Page.DoRenameRecentExecuteAction(recent, box);
            else if (box.DataContext is WpfRootPickerEntry place && place.IsEditingNameMode)
                Page.DoCloudEditNicknameExecuteAction(place, box);
        }
    }
}
