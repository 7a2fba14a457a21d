using System;
using System.Linq;
using System.Threading.Tasks;
using CloudStoragePicker;
using DummyWpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.DummyWpfRootPickerEntry;
using WpfRootEntryFactory = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootEntryFactory;
using WpfRootPickerEntries = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntries;
using WpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntry;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane's add-a-place page (shown in WPFUI's view, as this version's root page shows
    /// WPFUI's places): the places the root page doesn't show yet; one chosen is signed in when it
    /// isn't, then shown on the root page, which the page goes back to. Its commands are its own
    /// (ViewModelCommands is the page itself).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneAddCloudViewModel : FilePaneViewModelBase
    {
        public FilePaneAddCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            var places = WpfRootEntryFactory.CreateRootPickerFolders(RootContext.PickerDisplayLocations, RootContext.PickerCapability, RootContext.IconImages);
            RootPickerEntries = new WpfRootPickerEntries();
            foreach (var place in places.Where(place => !place.IsShowOnFilePane))
                RootPickerEntries.Add(place);
            ClickBackCommand = new ModelCommand(parameter => RootViewModel.NavigateToFilePaneRootView("-2"));
            ClickCloudCommand = new ModelCommand(parameter => AddPlace(parameter as WpfRootPickerEntry));
        }

        public WpfRootPickerEntries RootPickerEntries { get; private set; }

        public FilePaneAddCloudViewModel ViewModelCommands { get { return this; } }

        public ModelCommand ClickBackCommand { get; private set; }

        public ModelCommand ClickCloudCommand { get; private set; }

        private void AddPlace(WpfRootPickerEntry place)
        {
            if (place == null)
                return;
            if (place.IsAuthorized)
            {
                Show(place);
                return;
            }
            _executor(() => place.Login(Owner).ContinueWith(task =>
            {
                RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                Show(task.GetAwaiter().GetResult());
            }, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(true, 3, 500));
        }

        private void Show(WpfRootPickerEntry place)
        {
            place.IsShowOnFilePane = true;
            DummyWpfRootPickerEntry.SetShowOnFilePane(place.PickerEntry.GetPickerCreatorId(), true);
            RootViewModel.NavigateToFilePaneRootView("-2");
        }
    }
}
