/*
 * Connects the root page's controls to its view model and forwards user gestures to the model. On
 * Loaded it gives the model the page's dispatcher, lists and buttons, then runs the model's three
 * Init calls. Double-clicks pass the clicked list's selected item to the matching open command. A
 * recent archive's name box commits the rename on Enter or when it loses focus, a place's nickname
 * box commits on Enter, and Escape in either box goes to the model's escape action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI.View.FilePane
{
    /// <summary>
    /// The file pane's root page: recent archives, pins (Quick access) and places (the accounts);
    /// its commands are the root page model's. The page hands the model its lists and buttons.
    /// </summary>
    public partial class FilePaneRootView : Page
    {
        public FilePaneRootView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null whenever DataContext is unset or is not a FilePaneRootViewModel.
        /// </summary>
        private FilePaneRootViewModel ViewModel { get { return DataContext as FilePaneRootViewModel; } }

        private void FilePaneRootView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModel;
            // With no model, the page keeps no references and runs no initialisation.
            if (viewModel == null)
                return;
            // Every control reference is set before the three Init calls run. WPF can raise Loaded
            // more than once, and each time the page repeats the assignments and the Init calls.
            viewModel.Dispatcher = Dispatcher;
            viewModel.ScrollAroundListBox = ScrollAroundListBox;
            viewModel.RecentFilesList = RecentFilesList;
            viewModel.QuickAccessList = QuickAccessList;
            viewModel.CloudRootList = CloudRootList;
            viewModel.CollapsedButton = CollapsedButton;
            viewModel.ExpandButton = ExpandButton;
            viewModel.AddCloudButton = AddCloudButton;
            viewModel.InitPinEntries();
            viewModel.InitRecentSearchInfos();
            viewModel.InitPreLoadingDispatcherTimer();
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons travel as one object array, because a command takes a single parameter.
            ViewModel.ViewModelCommands.ExpandPaneCommand.Execute(new object[] { CollapsedButton, ExpandButton });
        }

        private void RecentFilesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click while nothing is selected passes null to the command.
            ViewModel.ViewModelCommands.RecentOpenCommand.Execute(RecentFilesList.SelectedItem);
        }

        private void QuickAccessList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.ViewModelCommands.PinOpenCommand.Execute(QuickAccessList.SelectedItem);
        }

        private void CloudRootList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.ViewModelCommands.ClickCloudCommand.Execute(CloudRootList.SelectedItem);
        }

        /// <summary>
        /// Enter renames the recent archive to the box's text, Escape leaves the name as it was.
        /// </summary>
        private void RecentNameBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The handler expects the sender to be a TextBox and fails with a cast error
            // otherwise.
            var box = (TextBox)sender;
            if (e.Key == Key.Enter)
                ViewModel.DoRenameRecentExecuteAction(box.DataContext as WpfRecentEntry, box);
            else if (e.Key == Key.Escape)
                ViewModel.EscapeEditTextBoxExecuteAction(box);
        }

        private void RecentNameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var box = (TextBox)sender;
            // Only a box that is still shown commits on losing focus, so a hidden box sends no
            // rename.
            if (box.IsVisible)
                ViewModel.DoRenameRecentExecuteAction(box.DataContext as WpfRecentEntry, box);
        }

        private void NicknameBox_KeyDown(object sender, KeyEventArgs e)
        {
            var box = (TextBox)sender;
            // In this page, nickname edits commit only on Enter; no focus-loss handler is wired
            // for them.
            if (e.Key == Key.Enter)
                ViewModel.DoCloudEditNicknameExecuteAction(box.DataContext as WpfRootPickerEntry, box);
            else if (e.Key == Key.Escape)
                ViewModel.EscapeEditTextBoxExecuteAction(box);
        }
    }
}
