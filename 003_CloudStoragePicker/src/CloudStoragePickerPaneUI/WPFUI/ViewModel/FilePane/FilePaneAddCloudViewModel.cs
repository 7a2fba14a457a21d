/*
 * Lists the cloud providers not yet shown on the file pane, sorted by a custom comparer, and
 * handles a pick from that list. An authorized provider is marked as shown and the pane animates
 * back to its root page. An unauthorized one is first logged in through the inherited executor
 * with a retry strategy; the ribbon's cloud states are then refreshed and the same return path
 * runs. RefreshCloudProvider runs in the constructor before the back-animation delegate is stored,
 * so it must not use that delegate.
 */
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStorageService;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneAddCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Holds only the providers that AdjustRootPickersToDisplay keeps, and is replaced with a
        /// new collection on each refresh.
        /// </summary>
        private WpfRootPickerEntries _rootPickerEntries;
        /// <summary>
        /// Takes the animation flag and a handler to run when the animation ends; this class always
        /// passes NavigateToFilePaneRootPage.
        /// </summary>
        private Action<bool, EventHandler> _backButtonAnimation;

        private FilePaneAddCloudViewCommandModel _viewModelCommands;
        private FilePanePickerEntryComparer _comparer;

        public FilePaneAddCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Action<bool, EventHandler> backButtonAnimation) :
            base(filePaneViewModel, adjustPaneCursor)
        {
            _comparer = new FilePanePickerEntryComparer();
            RefreshCloudProvider();
            _backButtonAnimation = backButtonAnimation;
        }

        [Obfuscation(Exclude = true)]
        public WpfRootPickerEntries RootPickerEntries
        {
            get { return _rootPickerEntries; }
            private set
            {
                // The comparison is by reference, so a freshly built list raises the notification
                // even when it holds the same providers.
                if (!ReferenceEquals(_rootPickerEntries, value))
                {
                    _rootPickerEntries = value;
                    this.Notify("RootPickerEntries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public FilePaneAddCloudViewCommandModel ViewModelCommands
        {
            // Created on first access and reused after that.
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneAddCloudViewCommandModel(this)); }
        }

        /// <summary>
        /// Keeps the entries whose IsShowOnFilePane is false, in their original order. For example,
        /// if two of four providers are already shown, the other two are returned.
        /// </summary>
        private WpfRootPickerEntries AdjustRootPickersToDisplay(WpfRootPickerEntries rootPickerEntries)
        {
            WpfRootPickerEntries wpfRootPickerEntries = new WpfRootPickerEntries();
            for (int i = 0; i < rootPickerEntries.Count; i++)
            {
                WpfRootPickerEntry wpfRootEntry = rootPickerEntries[i];
                if (!wpfRootEntry.IsShowOnFilePane)
                {
                    wpfRootPickerEntries.Add(wpfRootEntry);
                }
            }

            return wpfRootPickerEntries;
        }

        #region Button

        public void CloudButtonExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            // When StylusExandMode is set, this click only clears the flag and opens nothing.
            if (StylusExandMode)
            {
                StylusExandMode = false;
                return;
            }

            if (rootPickerEntry.IsAuthorized)
            {
                BackToAndShowOnFilePane(rootPickerEntry);
            }
            else
            {
                // The login is not awaited, and any failure is swallowed by IgnoreExceptions.
                LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
            }
        }

        private Task LoginCloudExcutor(WpfRootPickerEntry rootPickerEntry)
        {
            return _executor.Invoke(() => LoginCloudTask(rootPickerEntry), RetryStrategy.Create(true, 3, 500));
        }

        private Task LoginCloudTask(WpfRootPickerEntry rootPickerEntry)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // The continuation gets the logged-in entry and updates the ribbon and the pane.
                // Only then does it complete tcs, which ends the task the executor is watching.
                rootPickerEntry.Login(Owner).ContinueWithTCSInContext(tcs, wpfPickerEntry =>
                {
                    RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                    BackToAndShowOnFilePane(wpfPickerEntry);
                    tcs.TrySetResult();
                });
            });
        }

        public void BackButtonExecuteAction()
        {
            BackToFilePaneRootPage();
        }

        private void BackToAndShowOnFilePane(WpfRootPickerEntry rootPickerEntry)
        {
            // Marks the entry itself and also records the choice through DummyWpfRootPickerEntry,
            // keyed by the picker creator id.
            rootPickerEntry.IsShowOnFilePane = true;
            DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), true);

            BackToFilePaneRootPage();
        }

        private void BackToFilePaneRootPage()
        {
            // Navigation does not happen here; it waits until the animation calls
            // NavigateToFilePaneRootPage back.
            _backButtonAnimation(RootContext.IsAnimation, new EventHandler(NavigateToFilePaneRootPage));
        }

        public void NavigateToFilePaneRootPage(object sender, EventArgs e)
        {
            RootViewModel.NavigateToFilePaneRootView("-2");
        }

        #endregion

        protected override bool HandleException(Exception ex)
        {
            return false;
        }

        public void RefreshCloudProvider()
        {
            var allRootPickerEntries = WpfRootEntryFactory.CreateRootPickerFolders(RootContext.PickerDisplayLocations, RootContext.PickerCapability,RootContext.IconImages);
            RootPickerEntries = AdjustRootPickersToDisplay(allRootPickerEntries);

            // RootPickerEntries is a new collection after each refresh, so CustomSort must be set
            // again on its default view every time. Bindings share that view, so the sort applies
            // to what they show.
            ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(RootPickerEntries);
            if (lcv != null)
            {
                lcv.CustomSort = _comparer;
            }
        }

        internal void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            // After the toggle, focus goes to the collapse button if the pane is now expanded and
            // to the expand button otherwise. The host is then told the new state.
            RootContext.IsExpand = !RootContext.IsExpand;
            if (RootContext.IsExpand)
            {
                collapsedButton.Focus();
            }
            else
            {
                expandButton.Focus();
            }
            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);
        }
    }
}
