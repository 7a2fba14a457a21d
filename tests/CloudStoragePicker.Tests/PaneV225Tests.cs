/*
 * Checks that the 2.25 encryption settings page reports the chosen method to the recording host
 * only when Save is pressed.
 */
using System;
using System.Linq;
using CloudStoragePicker.V225.WPFUI;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The V225 panes' jobs that run without WPF, through the V225 host contract.
    /// </summary>
    public class PaneV225Tests
    {
        [Fact]
        public void EncryptSettings_SaveHandsTheChosenMethodToTheHost_BackDoesNot()
        {
            var host = new PaneV230Tests.RecordingHost<IWpfCallback>(answer: 1);
            var viewModel = new ActionPaneEncryptSettingViewModel(IntPtr.Zero, host.Callback, enable => { }, false, (animated, done, slideIn) => { }, null);

            viewModel.EncryptionMethod = 2;
            // Cancel leaves no OnActionEncryptionMethodChange call behind.
            viewModel.ViewModelCommands.ClickCancelButtonCommand.Execute(null);
            Assert.DoesNotContain(host.Calls, c => c.Key == "OnActionEncryptionMethodChange");

            viewModel.ViewModelCommands.ClickSaveButtonCommand.Execute(null);
            var change = host.Calls.Single(c => c.Key == "OnActionEncryptionMethodChange");
            // The value set before Cancel is still the one saved: the button id, then 2.
            Assert.Equal(new object[] { ActionPaneButtonID.EncryptionMethodSaveButton, 2 }, change.Value);
        }
    }
}
