/*
 * Tests V230 action pane settings pages and two task helpers without WPF. RecordingHost is a
 * RealProxy posing as IWpfCallback, and the V220, V225 and V240 tests reuse it. Pages are built
 * directly and driven through their ViewModelCommands. The host's int answers feed each page's
 * starting values, and the recorded calls and slide flags show what each button handed on.
 * RetryExecutor and ContinueWithTCSInContext are checked with tasks that are faulted or completed
 * up front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.V230.WPFUI;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The V230 panes' jobs that run without WPF: the action pane's settings pages, driven through
    /// the command models their buttons bind, as the pages make them (InitDataContext).
    /// </summary>
    public class PaneV230Tests
    {
        /// <summary>
        /// Stands in for the native host's callback: records each call and answers int calls with
        /// the given number.
        /// </summary>
        internal class RecordingHost<T> : RealProxy
        {
            readonly int _answer;
            public readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();

            /// <summary>
            /// RealProxy is given the proxied type here. T must be an interface or a
            /// MarshalByRefObject type for the transparent proxy to be made.
            /// </summary>
            public RecordingHost(int answer = 0) : base(typeof(T)) { _answer = answer; }

            /// <summary>
            /// Each get returns the transparent proxy, and every call made through it lands in
            /// Invoke.
            /// </summary>
            public T Callback { get { return (T)GetTransparentProxy(); } }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Calls.Add(new KeyValuePair<string, object[]>(call.MethodName, call.Args));
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                // Int methods get the configured answer, other value types get their default (a
                // bool gives false), and void or reference returns give null.
                object result = returnType == typeof(int) ? _answer : returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                // No out arguments are returned. The call context and call message are passed back
                // as they came.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void EncryptSettings_StartFromTheHostsMethodAndSaveTheChosenOneToTheHost()
        {
            var host = new RecordingHost<IWpfCallback>(answer: 2);
            var slides = new List<bool>();
            // Only the slideIn flag of each slide request is kept.
            var viewModel = new ActionPaneEncryptSettingViewModel(IntPtr.Zero, host.Callback, enable => { }, false, (animated, done, slideIn) => slides.Add(slideIn), null);

            // The page starts from the host's int answer, 2.
            Assert.Equal(2, viewModel.EncryptionMethod);
            viewModel.EncryptionMethod = 3;
            viewModel.ViewModelCommands.ClickSaveButtonCommand.Execute(null);

            var change = host.Calls.Single(c => c.Key == "OnActionEncryptionMethodChange");
            Assert.Equal(ActionPaneButtonID.EncryptionMethodSaveButton, change.Value[0]);
            Assert.Equal(3, change.Value[1]);
            // Save gives one slide, with slideIn true.
            Assert.Equal(new[] { true }, slides);
        }

        [Fact]
        public void RemoveSettings_SelectAllChecksThenClears_BackRestoresTheSavedChoice()
        {
            var properties = new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("Author", 1), new KeyValuePair<string, int>("Title", 2) };
            var viewModel = new ActionPaneRemoveSettingViewModel(IntPtr.Zero, enable => { }, false, (animated, done, slideIn) => { }, properties);
            var commands = viewModel.ViewModelCommands;
            // With no property chosen yet, the page starts in remove-all mode.
            Assert.True(viewModel.IsRemoveAll);

            commands.ClickSelectAllButtonCommand.Execute(null);
            Assert.Equal(new[] { 1, 2 }, viewModel.SelectedPropertyIds);
            Assert.False(viewModel.IsRemoveAll);
            // A second Select All, with everything checked, clears the choice again.
            commands.ClickSelectAllButtonCommand.Execute(null);
            Assert.Empty(viewModel.SelectedPropertyIds);

            viewModel.Properties[1].IsChecked = true;
            commands.ClickCheckBoxCommand.Execute(viewModel.Properties[1]);
            commands.ClickSaveButtonCommand.Execute(null);
            viewModel.Properties[0].IsChecked = true;
            viewModel.IsRemoveAll = true;
            // Back throws away the Author check and the remove-all flag set after Save, returning
            // to the saved choice of Title only.
            commands.ClickBackButtonCommand.Execute(null);

            Assert.Equal(new[] { 2 }, viewModel.SelectedPropertyIds);
            Assert.False(viewModel.IsRemoveAll);
        }

        [Fact]
        public void PaneJobs_AreRunAgainAfterAFault_ButNotAfterACancellation()
        {
            int runs = 0;
            // Runs 1 and 2 fault with IOException and are retried. Run 3 completes, so the job
            // runs three times.
            var retried = RetryExecutor.Invoke(() => { runs++; return runs < 3 ? Task.Factory.FaultedTask(new System.IO.IOException()) : Task.Factory.CompletedTask(); }, RetryStrategy.Create(false, 3, 10));
            Assert.True(retried.Wait(5000));
            Assert.Equal(3, runs);

            int cancelledRuns = 0;
            // A cancellation is not retried: the job runs once and the returned task fails.
            var cancelled = RetryExecutor.Invoke(() => { cancelledRuns++; return Task.Factory.FaultedTask(new OperationCanceledException()); }, RetryStrategy.Create(false, 3, 10));
            Assert.Throws<AggregateException>(() => cancelled.Wait(5000));
            Assert.Equal(1, cancelledRuns);
        }

        [Fact]
        public void ShareSteps_ContinueOnlyAfterTheStepBeforeSucceeded()
        {
            var shared = new TaskCompletionSource<VoidTaskResult>();
            var ran = new List<bool>();
            // The prepare step's fault passes to the shared TCS and the callback never runs, as
            // the final list holding a single true shows.
            Task<bool>.Factory.FaultedTask(new System.IO.IOException("prepare failed")).ContinueWithTCSInContext(shared, ok => ran.Add(ok));
            Assert.Throws<AggregateException>(() => shared.Task.Wait(5000));
            Assert.IsType<System.IO.IOException>(shared.Task.Exception.GetBaseException());

            var done = new TaskCompletionSource<VoidTaskResult>();
            // On success the callback gets true and finishes the TCS itself.
            Task.FromResult(true).ContinueWithTCSInContext(done, ok => { ran.Add(ok); done.TrySetResult(); });
            Assert.True(done.Task.Wait(5000));
            Assert.Equal(new[] { true }, ran);
        }
    }
}
