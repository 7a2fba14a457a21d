/*
 * Shows the cloud providers that are not yet on the file pane and handles a pick from that list.
 * RefreshCloudProvider builds the filtered, sorted list that the view binds to through
 * RootPickerEntries. When a provider is clicked, one that is not authorized goes through a login
 * run by the executor first. The provider is then marked as shown, and control returns to the file
 * pane root through the back-button animation callback, whose completion handler is
 * NavigateToFilePaneRootPage.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
    using CloudStoragePickerPaneUI.V250.WPFUI.Model;
    using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;

    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using CloudStorageService;
    using CloudStoragePicker;
    using Button = System.Windows.Controls.Button;
    using CloudStoragePicker.PickerEntry;
    using System.Threading.Tasks;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneAddCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Replaced by a new collection on every RefreshCloudProvider call, and never changed in
        /// place.
        /// </summary>
        private WpfRootPickerEntries _rootPickerEntries;
        /// <summary>
        /// Takes the animation flag and a completion handler; BackToFilePaneRootPage always passes
        /// NavigateToFilePaneRootPage, so the actual navigation waits until the animation ends.
        /// </summary>
        private Action<bool, EventHandler> _backButtonAnimation;
        private FilePaneAddCloudViewCommandModel _viewModelCommands;
        private FilePanePickerEntryComparer _comparer;

        public FilePaneAddCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Action<bool, EventHandler> backButtonAnimation)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            // The comparer has to exist before RefreshCloudProvider runs, because that method
            // installs it as the view's CustomSort.
            _comparer = new FilePanePickerEntryComparer();
            RefreshCloudProvider();
            _backButtonAnimation = backButtonAnimation;
        }

        [Obfuscation(Exclude = true)]
        public WpfRootPickerEntries RootPickerEntries
        {
            get
            {
                return _rootPickerEntries;
            }

            private set
            {
                // RefreshCloudProvider always supplies a new collection, so every refresh raises
                // the change notification.
                if (_rootPickerEntries != value)
                {
                    _rootPickerEntries = value;
                    this.Notify("RootPickerEntries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public FilePaneAddCloudViewCommandModel ViewModelCommands
        {
            get
            {
                // Created lazily on first access and then reused.
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new FilePaneAddCloudViewCommandModel(this);
                }

                return _viewModelCommands;
            }
        }

        /// <summary>
        /// Copies, in order, only the entries whose IsShowOnFilePane is false, and leaves the
        /// source untouched; five providers with two already shown give a three-item list.
        /// </summary>
        private WpfRootPickerEntries AdjustRootPickersToDisplay(WpfRootPickerEntries rootPickerEntries)
        {
            WpfRootPickerEntries pickerEntries = new WpfRootPickerEntries();

            for (int i = 0; i < rootPickerEntries.Count; i++)
            {
                WpfRootPickerEntry rootPickerEntry = rootPickerEntries[i];

                if (rootPickerEntry.IsShowOnFilePane == false)
                {
                    pickerEntries.Add(rootPickerEntry);
                }
            }

            return pickerEntries;
        }

        public void CloudButtonExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            // While stylus expand mode is on, a click only clears that mode and does neither login
            // nor navigation.
            if (StylusExandMode == true)
            {
                StylusExandMode = false;
            }
            else
            {
                if (rootPickerEntry.IsAuthorized == false)
                {
                    // The login task is started and not awaited, and its exceptions are discarded.
                    LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
                }
                else
                {
                    BackToAndShowOnFilePane(rootPickerEntry);
                }
            }
        }

        private Task LoginCloudExcutor(WpfRootPickerEntry rootPickerEntry)
        {
            return _executor.Invoke(() => LoginCloudTask(rootPickerEntry), RetryStrategy.Create(true, 3, 500));
        }

        private Task LoginCloudTask(WpfRootPickerEntry rootPickerEntry)
        {
            // The completion source is resolved only inside the continuation, after the ribbon
            // cloud states are updated and the return to the file pane has started.
            return Task.Factory.StartNewTCS(tcs =>
                            {
                                rootPickerEntry.Login(this.Owner).ContinueWithTCSInContext(
                                    tcs,
                                    wpfPickerEntry =>
                                    {
                                        RootContext.Callback.OnPaneUpdateRibbonCloudStates();
                                        this.BackToAndShowOnFilePane(wpfPickerEntry);
                                        tcs.TrySetResult();
                                    });
                            });
        }

        public void BackButtonExecuteAction()
        {
            this.BackToFilePaneRootPage();
        }

        private void BackToAndShowOnFilePane(WpfRootPickerEntry rootPickerEntry)
        {
            // The shown flag is set on this instance and also recorded through
            // DummyWpfRootPickerEntry, keyed by the picker creator id.
            rootPickerEntry.IsShowOnFilePane = true;
            DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), true);
            this.BackToFilePaneRootPage();
        }

        private void BackToFilePaneRootPage()
        {
            _backButtonAnimation(this.RootContext.IsAnimation, NavigateToFilePaneRootPage);
        }

        public void NavigateToFilePaneRootPage(object sender, EventArgs e)
        {
            this.RootViewModel.NavigateToFilePaneRootView("-2");
        }

        /// <summary>
        /// Returns false for every exception, whatever its type.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            return false;
        }

        public void RefreshCloudProvider()
        {
            var pickerEntries = WpfRootEntryFactory.CreateRootPickerFolders(this.RootContext.PickerDisplayLocations, this.RootContext.PickerCapability, this.RootContext.IconImages);

            RootPickerEntries = AdjustRootPickersToDisplay(pickerEntries);

            // The default view belongs to the new collection, so the custom sort must be set again
            // after each refresh.
            ListCollectionView cview = (ListCollectionView)CollectionViewSource.GetDefaultView(RootPickerEntries);

            if (cview != null)
            {
                cview.CustomSort = _comparer;
            }
        }

        internal void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, Button expandButton)
        {
            // When the pane is expanded, focus moves to the collapse button, and when it is
            // collapsed, to the expand button; the callback then receives the new state.
            RootContext.IsExpand = !RootContext.IsExpand;

            if (RootContext.IsExpand == true)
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
