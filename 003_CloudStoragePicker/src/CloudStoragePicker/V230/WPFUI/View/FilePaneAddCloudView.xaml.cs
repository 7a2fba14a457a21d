using System;
using System.Collections;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The file pane's add-cloud page (V230's and V225's): the places the root page doesn't show.
    /// Picking one signs it in when it isn't, shows it on the root page from then on, and goes
    /// back there.
    /// </summary>
    public partial class FilePaneAddCloudView : ViewBase
    {
        private IntPtr _owner;
        private Func<object, Task> _add;
        private Action _back;
        private bool _isAnimation;

        public FilePaneAddCloudView()
        {
            InitializeComponent();
        }

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            var context = filePaneViewModel.RootContext;
            InitDataContext(context.Owner, WpfDataManager.Instance.GetRootPickerFolders(false), place => ((WpfRootPickerEntry)place).IsShowOnFilePane,
                place => AddPlace((WpfRootPickerEntry)place, context.Owner), context.IsAnimation, () => filePaneViewModel.NavigateToFilePaneRootView("-2"));
        }

        private static Task AddPlace(WpfRootPickerEntry place, IntPtr owner)
        {
            return (place.IsAuthorized ? Task.FromResult(place) : place.Login(owner)).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    task.Result.IsShowOnFilePane = true;
                    DummyWpfRootPickerEntry.SetShowOnFilePane(task.Result.PickerEntry.GetPickerCreatorId(), true);
                }
                return (Task)task;
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }

        /// <summary>
        /// The page over a version's places: those not shown are listed in the root page's order;
        /// add signs one in and shows it, back returns to the root page.
        /// </summary>
        public void InitDataContext(IntPtr owner, IList places, Func<object, bool> isShown, Func<object, Task> add, bool isAnimation, Action back)
        {
            _owner = owner;
            _add = add;
            _back = back;
            _isAnimation = isAnimation;
            CloudProviderListBox.ItemsSource = new ListCollectionView(places) { Filter = place => !isShown(place), CustomSort = new FilePanePickerEntryComparer() };
        }

        private void CloudButton_Click(object sender, RoutedEventArgs e)
        {
            AdjustPaneCursor(false);
            _add(((FrameworkElement)sender).DataContext).ContinueWith(task =>
            {
                AdjustPaneCursor(true);
                if (task.IsFaulted)
                    FlatMessageWindows.DipsplayExceptionMessage(_owner, task.Exception.GetBaseException(), false);
                else if (!task.IsCanceled)
                    GoBack();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        private void GoBack()
        {
            SlideAnimation(_isAnimation, (sender, e) => _back(), false, FilePaneAddCloudGrid);
        }
    }
}
