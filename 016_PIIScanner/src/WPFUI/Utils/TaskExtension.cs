using System.Threading.Tasks;
using System.Windows.Threading;

namespace PIIScanner.WPFUI.Utils
{
    internal static class TaskExtension
    {
        /// <summary>
        /// Blocks until the task ends while the calling dispatcher keeps processing messages, so
        /// work the task marshals back to this thread can still run.
        /// </summary>
        public static void WaitWithMsgPump(this Task task)
        {
            if (task.IsCompleted)
            {
                return;
            }

            var frame = new DispatcherFrame();
            task.ContinueWith(t => frame.Continue = false, System.Threading.Tasks.TaskScheduler.Default);
            Dispatcher.PushFrame(frame);
        }
    }
}
