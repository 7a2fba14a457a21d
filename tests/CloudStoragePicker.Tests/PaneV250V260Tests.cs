/*
 * Tests V250/V260 pane logic without WPF. One test reads the enterprise flag from policy keys in
 * both registry hives. The other drives CloudNavigatorCore's back, forward and search history
 * through a test subclass whose listings finish only when the test completes them. Shown records
 * every navigation and search in order, while Listed records only the listings that reach
 * OnUpdated, which shows which completions were dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePickerPaneUI;
using CloudStorageService;
using Microsoft.Win32;
using Xunit;
using FolderListActionEnum = CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane.FolderListActionEnum;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The V250/V260 panes' jobs that run without WPF: the enterprise policy the sign-PDF settings
    /// follow, and the cloud page's way between folders (history, search, superseded listings).
    /// </summary>
    public class PaneV250V260Tests
    {
        [Fact]
        public void EnterpriseInstallation_OnlyWhereThePolicySaysSo()
        {
            const string policies = @"Software\QuavoTor Computing\QuavoTor\Policies";
            // Both hives are cleared first and last so that leftover policy values don't decide
            // the result.
            Registry.LocalMachine.DeleteSubKeyTree(policies, false);
            Registry.CurrentUser.DeleteSubKeyTree(policies, false);
            Assert.False(PickerRegeditOperationForWPF.IsEnterprise());
            using (var key = Registry.CurrentUser.CreateSubKey(policies))
                key.SetValue("Enterprise", "0");
            // A value of "0" under the current user leaves the flag off.
            Assert.False(PickerRegeditOperationForWPF.IsEnterprise());
            using (var key = Registry.LocalMachine.CreateSubKey(policies))
                key.SetValue("Enterprise", "1");
            // A value of "1" under the local machine turns the flag on.
            Assert.True(PickerRegeditOperationForWPF.IsEnterprise());
            Registry.LocalMachine.DeleteSubKeyTree(policies, false);
            Registry.CurrentUser.DeleteSubKeyTree(policies, false);
        }

        /// <summary>
        /// A navigator over named folders: a listing completes when the test says so.
        /// </summary>
        class Navigator : CloudNavigatorCore<string>
        {
            /// <summary>
            /// Keyed by folder. A new listing of the same folder replaces the entry, so the test
            /// completes the latest one.
            /// </summary>
            public readonly Dictionary<string, TaskCompletionSource<bool>> Listings = new Dictionary<string, TaskCompletionSource<bool>>();
            public readonly List<string> Shown = new List<string>();
            public readonly List<string> Listed = new List<string>();

            /// <summary>
            /// The job runner ignores the strategy and calls each job once.
            /// </summary>
            public Navigator() : base(null, (job, strategy) => job()) { }

            protected override Task ListAsync(string folder, CancellationToken cancellationToken, bool refresh)
            {
                var listing = Listings[folder] = new TaskCompletionSource<bool>();
                return listing.Task;
            }

            protected override Task SearchAsync(string results, string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
            {
                // Search results are listed like any folder, keyed by the results name.
                return ListAsync(results, cancellationToken, false);
            }

            protected override string CreateSearchFolder(string folder, string searchName, SearchOptions searchOptions)
            {
                // Searching B for x gives B?x.
                return folder + "?" + searchName;
            }

            protected override void OnNavigated(string folder, string[] history) { Shown.Add(folder); }

            protected override void OnSearched(string results, bool isSearchAgainAction) { Shown.Add(results); }

            protected override void OnUpdated(string folder, string[] selectedItemIds, bool isCompleted) { Listed.Add(folder); }
        }

        [Fact]
        public void CloudPage_GoesBackAndForthThroughItsFolders_LeavesASearchForItsFolder_DropsSupersededListings()
        {
            // A plain SynchronizationContext posts to the thread pool, so work the navigator posts
            // back runs without a UI thread.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var navigator = new Navigator();
            foreach (var folder in new[] { "A", "B", "C" })
                navigator.NavigateToFolder(folder, null, null, FolderListActionEnum.GotoFolder);
            // From C, two steps back reach A, where there is no further back.
            navigator.GoBack();
            navigator.GoBack();
            Assert.Equal("A", navigator.CurrentFolder);
            Assert.False(navigator.CanGoBack);
            navigator.GoForward();
            // Navigating to D after going forward to B drops C from the forward history.
            navigator.NavigateToFolder("D", null, null, FolderListActionEnum.GotoFolder);
            Assert.False(navigator.CanGoForward);
            navigator.GoBack();
            Assert.Equal("B", navigator.CurrentFolder);

            navigator.Search("x", new SearchOptions(), false);
            Assert.Equal("B?x", navigator.CurrentFolder);
            // Leaving the search returns to its folder, B, and clears SearchFolder.
            navigator.OnExitSearch(false);
            Assert.Equal("B", navigator.CurrentFolder);
            Assert.Null(navigator.SearchFolder);
            Assert.Equal(new[] { "A", "B", "C", "B", "A", "B", "D", "B", "B?x", "B" }, navigator.Shown);

            // Only the listing of the folder shown now reaches the page.
            navigator.Listings["A"].SetResult(true);
            navigator.Listings["B"].SetResult(true);
            SpinWait.SpinUntil(() => navigator.Listed.Count > 0, 2000);
            // A short extra wait gives any late update from A time to appear before the list is
            // checked.
            Thread.Sleep(100);
            Assert.Equal(new[] { "B" }, navigator.Listed);
        }
    }
}
