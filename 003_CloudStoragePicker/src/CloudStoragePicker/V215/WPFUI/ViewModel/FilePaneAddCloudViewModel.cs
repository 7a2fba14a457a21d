/*
 * Lists the cloud providers that the file pane's root page is not showing yet and lets the user
 * pick one. RefreshCloudProvider builds every root entry from the pane's display locations,
 * capabilities and icons, keeps only the hidden ones and sorts their default view. Picking an
 * authorized entry marks it shown, both on the entry and in the stored flag, and then slides back
 * to the root page. An entry that is not authorized is first signed in through the base executor
 * with retries, and the entry that sign-in yields is then handled the same way. The Back and
 * expand commands work on the pane's shared root context and the host callback.
 */
using System;
using System.Reflection;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Media.Animation;
using CloudStorageService;
using CloudStoragePicker.V215.WPFUI.Commands;
using CloudStoragePicker.V215.WPFUI.Model;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneAddCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Replaced as a whole on each refresh; the view binds to this collection and its default
        /// view.
        /// </summary>
        private WpfRootPickerEntries _rootPickerEntries;

        /// <summary>
        /// The view's back slide, taking (animated, what to run when the slide ends).
        /// </summary>
        private Action<bool, EventHandler> _backButtonAnimation;

        private FilePaneAddCloudViewCommandModel _viewModelCommands;

        private FilePanePickerEntryComparer _comparer;

        public FilePaneAddCloudViewModel(FilePaneViewModel filePaneViewModel, Action<bool> adjustPaneCursor, Action<bool, EventHandler> backButtonAnimation)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            // The comparer is set on the list's default view in RefreshCloudProvider, so it has to
            // exist before the refresh below.
            this._comparer = new FilePanePickerEntryComparer();

            this.RefreshCloudProvider();

            this._backButtonAnimation = backButtonAnimation;
        }

        [Obfuscation(Exclude = true)]
        public WpfRootPickerEntries RootPickerEntries
        {
            get { return this._rootPickerEntries; }

            private set
            {
                // A notification goes out only when a different instance is assigned;
                // AdjustRootPickersToDisplay always returns a new collection, so every refresh
                // notifies.
                if (this._rootPickerEntries != value)
                {
                    this._rootPickerEntries = value;
                    this.Notify(nameof(this.RootPickerEntries));
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public FilePaneAddCloudViewCommandModel ViewModelCommands
        {
            get
            {
                // Made on first use, so the command model exists only once the view asks for it.
                if (this._viewModelCommands == null)
                {
                    this._viewModelCommands = new FilePaneAddCloudViewCommandModel(this);
                }

                return this._viewModelCommands;
            }
        }

        /// <summary>
        /// Copies into a new collection the entries whose IsShowOnFilePane is false, keeping their
        /// order. For example, A (shown), B (hidden) and C (hidden) give B, C. The sort comes
        /// later, from the view.
        /// </summary>
        private WpfRootPickerEntries AdjustRootPickersToDisplay(WpfRootPickerEntries rootPickerEntries)
        {
            var wpfRootPickerEntries = new WpfRootPickerEntries();

            for (var i = 0; i < rootPickerEntries.Count; i++)
            {
                var oldAccount = rootPickerEntries[i];
                if (!oldAccount.IsShowOnFilePane)
                {
                    wpfRootPickerEntries.Add(oldAccount);
                }
            }
            return wpfRootPickerEntries;
        }

        public void CloudButtonExecuteAction(WpfRootPickerEntry rootPickerEntry)
        {
            // A stylus expand gesture consumes this click: the flag is cleared and nothing else
            // happens.
            if (this.StylusExandMode)
            {
                this.StylusExandMode = false;
                return;
            }

            // An authorized entry needs no sign-in and goes straight back to the root page, shown.
            if (rootPickerEntry.IsAuthorized)
            {
                this.BackToAndShowOnFilePane(rootPickerEntry);
                return;
            }

            // The sign-in task is not awaited, and exceptions from it are ignored here.
            this.LoginCloudExcutor(rootPickerEntry).IgnoreExceptions();
        }

        private Task LoginCloudExcutor(WpfRootPickerEntry rootPickerEntry)
        {
            // The sign-in runs through the base executor with RetryStrategy.Create(true, 3, 500),
            // where the cloud page's jobs use (false, 0, 500).
            return this._executor.Invoke(() => this.LoginCloudTask(rootPickerEntry), RetryStrategy.Create(true, 3, 500));
        }

        private Task LoginCloudTask(WpfRootPickerEntry rootPickerEntry)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                // The entry passed on by Login's continuation is the one marked shown, and the TCS
                // completes only after the navigation back has started.
                rootPickerEntry.Login(this.Owner).ContinueWithTCSInContext(tcs, (wpfPickerEntry) =>
                {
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
            // Sets the flag on the entry and the stored flag keyed by the provider's creator id,
            // so the root page built next reads the provider as shown.
            rootPickerEntry.IsShowOnFilePane = true;

            DummyWpfRootPickerEntry.SetShowOnFilePane(rootPickerEntry.PickerEntry.GetPickerCreatorId(), true);

            this.BackToFilePaneRootPage();
        }

        private void BackToFilePaneRootPage()
        {
            // The slide is animated only when the pane animates, and navigation happens when the
            // slide calls back.
            this._backButtonAnimation(this.RootContext.IsAnimation, this.NavigateToFilePaneRootPage);
        }

        public void NavigateToFilePaneRootPage(object sender, EventArgs e)
        {
            this.RootViewModel.NavigateToFilePaneRootView("-2");
        }

        public override bool HandleException(Exception ex)
        {
            return false;
        }

        public void RefreshCloudProvider()
        {
            // Every root entry is built afresh; the filter below keeps only those not shown on the
            // root page.
            var rootPickerEntries = WpfRootEntryFactory.CreateRootPickerFolders(
               this.RootContext.PickerDisplayLocations, this.RootContext.PickerCapability,
               this.RootContext.IconImages);

            this.RootPickerEntries = this.AdjustRootPickersToDisplay(rootPickerEntries);

            // The sort goes on the default view, not on the collection; if that view is not a
            // ListCollectionView, the entries keep their built order.
            var listCollectionView = CollectionViewSource.GetDefaultView(this.RootPickerEntries) as ListCollectionView;
            if (listCollectionView != null)
            {
                listCollectionView.CustomSort = this._comparer;
            }
        }

        internal void ExpandFilePaneExecuteAction(DragHilightButton collapsedButton, System.Windows.Controls.Button expandButton)
        {
            // Flips the expansion, then focuses the button that undoes it: the collapse button
            // after expanding, or the expand button after collapsing. Then the host is told the
            // new state.
            this.RootContext.IsExpand = !this.RootContext.IsExpand;

            if (this.RootContext.IsExpand)
            {
                collapsedButton.Focus();
            }
            else
            {
                expandButton.Focus();
            }

            this.RootContext.Callback.OnFilePaneMaximizeButton(this.RootContext.IsExpand);
        }
    }
}
