using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The file pane's add-cloud page: the places the root page doesn't show. Picking one signs it
    /// in when it isn't, shows it on the root page from then on, and goes back there.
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
            var places = new ListCollectionView(WpfDataManager.Instance.GetRootPickerFolders(false));
            places.Filter = place => !((WpfRootPickerEntry)place).IsShowOnFilePane;
            places.CustomSort = new FilePanePickerEntryComparer();
            CloudProviderListBox.ItemsSource = places;
        }

        private void CloudButton_Click(object sender, RoutedEventArgs e)
        {
            var place = (WpfRootPickerEntry)((FrameworkElement)sender).DataContext;
            AdjustPaneCursor(false);
            var signedIn = place.IsAuthorized ? Task.FromResult(place) : place.Login(_filePaneViewModel.RootContext.Owner);
            signedIn.ContinueWith(task =>
            {
                AdjustPaneCursor(true);
                if (task.Status != TaskStatus.RanToCompletion)
                {
                    if (task.IsFaulted)
                        FlatMessageWindows.DipsplayExceptionMessage(_filePaneViewModel.RootContext.Owner, task.Exception.GetBaseException(), false);
                    return;
                }
                task.Result.IsShowOnFilePane = true;
                DummyWpfRootPickerEntry.SetShowOnFilePane(task.Result.PickerEntry.GetPickerCreatorId(), true);
                GoBack();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        private void GoBack()
        {
            SlideAnimation(_filePaneViewModel.RootContext.IsAnimation, (sender, e) => _filePaneViewModel.NavigateToFilePaneRootView("-2"), false, FilePaneAddCloudGrid);
        }
    }
}
