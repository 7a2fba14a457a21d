/*
 * Lists the places the file pane's root page does not show, and adds the one clicked to it.
 * InitDataContext builds every root entry from the pane's context and keeps only those with
 * IsShowOnFilePane false. A click signs the entry in unless it is authorized already. It then
 * marks the entry as shown, both on the entry and stored under its creator id, and returns to the
 * root page.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using CloudStorageService;

namespace CloudStoragePicker.V220.WPFUI.View
{
    /// <summary>
    /// The file pane's add-cloud page: the places not shown on the root page; picking one signs
    /// it in (where it must) and shows it there.
    /// </summary>
    public partial class FilePaneAddCloudView : ViewBase
    {
        private FilePaneViewModel _filePaneViewModel;

        public FilePaneAddCloudView()
        {
            InitializeComponent();
        }

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            _filePaneViewModel = filePaneViewModel;
            var context = filePaneViewModel.RootContext;
            CloudProviderListBox.ItemsSource = WpfRootEntryFactory.CreateRootPickerFolders(context.PickerDisplayLocations, context.PickerCapability, context.IconImages)
                .Where(entry => !entry.IsShowOnFilePane).ToList();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            _filePaneViewModel.NavigateToFilePaneRootView("-2");
        }

        private void Cloud_Click(object sender, RoutedEventArgs e)
        {
            var entry = ((FrameworkElement)sender).DataContext as WpfRootPickerEntry;
            if (entry == null)
                return;
            // An authorized entry is wrapped in a completed task, so both cases share the
            // continuation below.
            var login = entry.IsAuthorized ? Task.FromResult(entry) : entry.Login(_filePaneViewModel.RootContext.Owner);
            // The continuation runs on the current synchronization context, so it may touch the
            // entry and navigate. A fault shows its base exception unless the user called the
            // sign-in off. A cancelled task does nothing.
            login.ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    task.Result.IsShowOnFilePane = true;
                    DummyWpfRootPickerEntry.SetShowOnFilePane(task.Result.PickerEntry.GetPickerCreatorId(), true);
                    _filePaneViewModel.NavigateToFilePaneRootView("-2");
                }
                else if (task.IsFaulted && !(task.Exception.GetBaseException() is CloudOperationIgnoredByUserException))
                {
                    FlatMessageWindows.DipsplayExceptionMessage(_filePaneViewModel.RootContext.Owner, task.Exception.GetBaseException(), false);
                }
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
