using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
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
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneWPFUITests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }

        /// <summary>
        /// Stands in for the host's side of an interface: records each call, answers through the
        /// given function (default values where it gives none).
        /// </summary>
        class Host<T> : RealProxy
        {
            readonly Func<string, object[], object> _answer;
            public readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();

            public Host(Func<string, object[], object> answer = null) : base(typeof(T))
            {
                _answer = answer ?? ((name, args) => null);
            }

            public T Object { get { return (T)GetTransparentProxy(); } }

            public IEnumerable<string> Names { get { return Calls.Select(c => c.Key); } }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Calls.Add(new KeyValuePair<string, object[]>(call.MethodName, call.Args));
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                object result = _answer(call.MethodName, call.Args)
                    ?? (returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ActionPane_ButtonsHandTheirJobToTheHost_ScanAndSafeShareHaveNoHostCommand()
        {
            var host = new Host<IWpfCallback>();
            var commands = new ActionPaneRootViewModel(IntPtr.Zero, host.Object, null, false, null).ViewModelCommands;

            commands.ClickUnzipToButtonCommand.Execute(null);
            commands.ClickNewZipXButtonCommand.Execute(null);
            commands.ClickSocialMediaButtonCommand.Execute(null);
            commands.ClickGoForwardCommand.Execute(null);
            commands.ClickHideActionPaneButtonCommand.Execute(null);
            commands.ClickScanButtonCommand.Execute(null);
            commands.ClickSafeShareButtonCommand.Execute(null);

            Assert.Equal(new[] { "OnActionButtonClick", "OnActionButtonClick", "OnActionButtonClick", "OnActionPanePreviewSelectChange", "OnActionPaneHideButton" }, host.Names);
            Assert.Equal(ActionPaneButtonID.UnzipButton, host.Calls[0].Value[0]);
            Assert.Equal(ActionPaneButtonID.NewZipXButton, host.Calls[1].Value[0]);
            Assert.Equal(ActionPaneButtonID.SocialMediaButton, host.Calls[2].Value[0]);
            Assert.Equal(1, host.Calls[3].Value[0]);
        }

        [Fact]
        public void SharedWithMeRoot_ListsTheSignedInAccountsOfServicesThatShare()
        {
            var fixture = new DriveFixture();
            var others = new CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder("Shared with me", null, null, "1", null).GetLoginCloudServiceCount();
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(CloudPickerHostExample.Host.GoogleDriveId));
            try
            {
                Assert.Contains(CloudPickerHostExample.Host.GoogleDriveId, CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.SharedToMeSupportedPickers.Select(id => (int)id));
                var root = new CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder("Shared with me", null, null, "1", null);
                Assert.Equal(CloudStoragePicker.PickerEntry.VirtualShared2MeRootFolder.FolderId, root.Id);
                Assert.Equal(Utils.ID_ALLCLOUDSERVICES, root.SelectedCloudServiceId);
                Assert.Equal(others + 1, root.GetLoginCloudServiceCount());
                root.SelectedCloudServiceId = picker.PickerAuthId;

                TestHost.Wait(picker.Logout());
                root.RefreshCloudServicePicker();
                Assert.Equal(others, root.GetLoginCloudServiceCount());
                Assert.Equal(Utils.ID_ALLCLOUDSERVICES, root.SelectedCloudServiceId);
            }
            finally
            {
                fixture.Dispose();
            }
        }

        [Fact]
        public void SharedWithMeRoot_ShownUnlessSwitchedOff()
        {
            Assert.True(PickerRegeditOperationForPicker.IsShowCloudShared2MeFolder());
            using (var key = Registry.CurrentUser.CreateSubKey(HostApp.GlobalKey + @"\WPF"))
                key.SetValue("ShowCloudShared2MeFolder", 0, RegistryValueKind.DWord);
            Assert.False(PickerRegeditOperationForPicker.IsShowCloudShared2MeFolder());
        }
    }
}
