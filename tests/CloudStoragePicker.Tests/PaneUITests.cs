/*
 * Builds the action-pane view models of the 2.50 and 2.60 WPF panes directly, with no window, and
 * drives their command objects the way bound buttons would. A recording callback collects each
 * call the commands make, so the tests can check which host method was reached, in what order and
 * with which button id or direction. Two other checks read the view model's own state: the More
 * toggle and the unzip-to dropdown's can-execute flag. A last test reads texts, a format string
 * and an icon from the pane assembly's resources.
 */
using System;
using System.Collections.Generic;
using CloudStoragePickerPaneUI.V250.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane;
using V260 = CloudStoragePickerPaneUI.V260.WPFUI;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The WPF panes' jobs that run without WPF: the action pane's buttons, driven through the
    /// command model the pane's buttons bind, reach the host's callback.
    /// </summary>
    public class PaneUITests
    {
        /// <summary>
        /// Stands in for the native host's callback: records each call (name and arguments).
        /// </summary>
        [Fact]
        public void V250ActionPane_ButtonCommandsHandTheirJobToTheHost()
        {
            // The recorder hands out a callback of the pane's callback interface and keeps each
            // call as a pair: the member name in Key and the argument array in Value.
            var host = new PaneV230Tests.RecordingHost<IWpfCallback>();
            var viewModel = new ActionPaneRootViewModel(IntPtr.Zero, host.Callback, null, false, null);
            var commands = viewModel.ViewModelCommands;

            // The order of these executions fixes the order of the recorded calls that the
            // assertions below index into.
            commands.ClickUnzipToButtonCommand.Execute(null);
            commands.ClickDeleteButtonCommand.Execute(null);
            commands.ClickSignPDFMenuItemCommand.Execute(null);
            commands.ClickHideActionPaneButtonCommand.Execute(null);
            commands.ClickGoForwardCommand.Execute(null);
            commands.ClickGoBackwardCommand.Execute(null);

            // Unzip-to, delete and sign-PDF share one host method and differ only by their first
            // argument; forward and backward also share one.
            Assert.Equal(new[] { "OnActionButtonClick", "OnActionButtonClick", "OnActionButtonClick", "OnActionPaneHideButton",
                "OnActionPanePreviewSelectChange", "OnActionPanePreviewSelectChange" }, host.Calls.ConvertAll(c => c.Key));
            Assert.Equal(ActionPaneButtonID.UnzipButton, host.Calls[0].Value[0]);
            Assert.Equal(ActionPaneButtonID.DeleteButton, host.Calls[1].Value[0]);
            Assert.Equal(ActionPaneButtonID.SignPDFButton, host.Calls[2].Value[0]);
            // Going forward passes 1 and going back passes 0 as the first argument of the
            // preview-change call.
            Assert.Equal(1, host.Calls[4].Value[0]);
            Assert.Equal(0, host.Calls[5].Value[0]);
        }

        [Fact]
        public void V250ActionPane_MoreTogglesConvertGroup_UnzipToDropdownFollowsHostState()
        {
            var viewModel = new ActionPaneRootViewModel(IntPtr.Zero, new PaneV230Tests.RecordingHost<IWpfCallback>().Callback, null, false, null);
            var commands = viewModel.ViewModelCommands;

            // Each execution flips ShowAllConvert, so two clicks bring it back to false.
            commands.ClickMoreButtonCommand.Execute(null);
            Assert.True(viewModel.ShowAllConvert);
            commands.ClickMoreButtonCommand.Execute(null);
            Assert.False(viewModel.ShowAllConvert);

            // The dropdown's CanExecute reads the view model's
            // CanExecuteClickUnzipToDropdownAction, which is true until the host sets it.
            Assert.True(commands.ClickUnzipToDropdownButtonCommand.CanExecute(null));
            viewModel.CanExecuteClickUnzipToDropdownAction = false;
            Assert.False(commands.ClickUnzipToDropdownButtonCommand.CanExecute(null));
        }

        [Fact]
        public void V260ActionPane_NewAndOpenButtonsHandTheirJobToTheHost()
        {
            var host = new PaneV230Tests.RecordingHost<V260.IWpfCallback>();
            // The 2.60 types live in their own namespace, reached through the V260 alias, and take
            // the same constructor arguments.
            var commands = new V260.ViewModel.ActionPane.ActionPaneRootViewModel(IntPtr.Zero, host.Callback, null, false, null).ViewModelCommands;

            commands.ClickNewZipXButtonCommand.Execute(null);
            commands.ClickOpenBackupButtonCommand.Execute(null);

            Assert.Equal(V260.ActionPaneButtonID.NewZipXButton, host.Calls[0].Value[0]);
            Assert.Equal(V260.ActionPaneButtonID.OpenBackupButton, host.Calls[1].Value[0]);
        }

        [Fact]
        public void PaneTexts_AndIcons_ComeFromTheEmbeddedResources()
        {
            // The string.Format call passes or fails on its own: with five arguments, a
            // placeholder index of 5 or more in the format makes it throw a FormatException.
            Assert.Equal("Shared files", CloudStoragePickerPaneUI.Properties.Resources.ROOT_NODE_SHAREDFILES);
            // The tool tips are formats the panes fill with name, type, size, date and path.
            string.Format(CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_INFORMATION, "a.zip", "Zip", "1 KB", "today", "C:\\a.zip");
            // The icon is an image resource 16 pixels wide.
            Assert.Equal(16, CloudStoragePickerPaneUI.Properties.Resources.SharedFiles.Width);
        }
    }
}
