/*
 * Checks the WPF panes' view-model logic without showing any window, each test on a registry root
 * of its own. The constructor points the process-wide HostApp.GlobalKey at a fresh subkey under
 * HKCU, and Dispose puts the old value back and deletes that subkey tree, so a switch written by
 * one test never reaches the next. The action-pane test records which host callbacks the buttons'
 * commands reach. The shared-with-me test signs a Drive account in and out through PickerManager
 * and watches the root's account count, and the last test flips the registry switch that hides
 * that root.
 */
using System;
using System.Linq;
using CloudStoragePickerPaneUI.WPFUI;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane;
using CloudStorageService;
using Microsoft.Win32;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The PaneUI WPFUI panes' jobs that run without WPF: the action pane's buttons and the share
    /// pages, driven as the pane's views drive them, reach the host's callback and its share
    /// providers (the notification manager).
    /// </summary>
    public class PaneWPFUITests : IDisposable
    {
        /// <summary>
        /// Read at construction so Dispose can restore the process-wide key for whatever runs after
        /// this class.
        /// </summary>
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        /// <summary>
        /// The GUID suffix keeps this instance's key apart from keys left by earlier runs; xUnit
        /// builds a new instance for every test, so each test gets its own.
        /// </summary>
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneWPFUITests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            // false: no exception when the test never created the subkey.
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }

        [Fact]
        public void ActionPane_ButtonsHandTheirJobToTheHost_ScanAndSafeShareHaveNoHostCommand()
        {
            var host = new PaneV230Tests.RecordingHost<IWpfCallback>();
            // Only the host callback is observed; the other constructor arguments are left empty.
            var commands = new ActionPaneRootViewModel(IntPtr.Zero, host.Callback, null, false, null).ViewModelCommands;

            commands.ClickUnzipToButtonCommand.Execute(null);
            commands.ClickNewZipXButtonCommand.Execute(null);
            commands.ClickSocialMediaButtonCommand.Execute(null);
            commands.ClickGoForwardCommand.Execute(null);
            commands.ClickHideActionPaneButtonCommand.Execute(null);
            // Scan and Safe Share run too, so the five-entry list below proves they reach nothing
            // on the host.
            commands.ClickScanButtonCommand.Execute(null);
            commands.ClickSafeShareButtonCommand.Execute(null);

            Assert.Equal(new[] { "OnActionButtonClick", "OnActionButtonClick", "OnActionButtonClick", "OnActionPanePreviewSelectChange", "OnActionPaneHideButton" }, host.Calls.Select(c => c.Key));
            Assert.Equal(ActionPaneButtonID.UnzipButton, host.Calls[0].Value[0]);
            Assert.Equal(ActionPaneButtonID.NewZipXButton, host.Calls[1].Value[0]);
            Assert.Equal(ActionPaneButtonID.SocialMediaButton, host.Calls[2].Value[0]);
            // Go-forward reaches the preview-select handler with 1 as its first argument.
            Assert.Equal(1, host.Calls[3].Value[0]);
        }

        [Fact]
        public void SharedWithMeRoot_ListsTheSignedInAccountsOfServicesThatShare()
        {
            var fixture = new DriveFixture();
            // Counted before this test signs in, so accounts other tests left signed in don't
            // upset the equalities below.
            var others = new CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder("Shared with me", null, null, "1", null).GetLoginCloudServiceCount();
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(CloudPickerHostExample.Host.GoogleDriveId));
            try
            {
                Assert.Contains(CloudPickerHostExample.Host.GoogleDriveId, CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.SharedToMeSupportedPickers.Select(id => (int)id));
                var root = new CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder("Shared with me", null, null, "1", null);
                Assert.Equal(CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.FolderId, root.Id);
                Assert.Equal(Utils.ID_ALLCLOUDSERVICES, root.SelectedCloudServiceId);
                // The new sign-in adds exactly one, e.g. two accounts already signed in give a
                // count of three.
                Assert.Equal(others + 1, root.GetLoginCloudServiceCount());
                // Selects the account that is about to sign out, so after the refresh the
                // selection must fall back to all services.
                root.SelectedCloudServiceId = picker.PickerAuthId;

                TestHost.Wait(picker.Logout());
                root.RefreshCloudServicePicker();
                Assert.Equal(others, root.GetLoginCloudServiceCount());
                Assert.Equal(Utils.ID_ALLCLOUDSERVICES, root.SelectedCloudServiceId);
            }
            finally
            {
                // The Drive fixture is created and disposed within this one test, even when an
                // assert fails.
                fixture.Dispose();
            }
        }

        [Fact]
        public void SharedWithMeRoot_ShownUnlessSwitchedOff()
        {
            // Nothing is written under this test's fresh key yet, so the default shows the root.
            Assert.True(PickerRegeditOperationForPicker.IsShowCloudShared2MeFolder());
            // The switch lives under the WPF subkey of HostApp.GlobalKey, here this test's own
            // key, as a DWORD 0.
            using (var key = Registry.CurrentUser.CreateSubKey(HostApp.GlobalKey + @"\WPF"))
                key.SetValue("ShowCloudShared2MeFolder", 0, RegistryValueKind.DWord);
            Assert.False(PickerRegeditOperationForPicker.IsShowCloudShared2MeFolder());
        }
    }
}
