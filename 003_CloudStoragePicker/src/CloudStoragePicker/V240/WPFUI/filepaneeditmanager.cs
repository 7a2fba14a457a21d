/*
 * Lets a caller block until an edit ends and learn whether it finished normally. Start arms a
 * pending result, Stop completes it with true, and Restart completes it with false before arming a
 * new one. The constructor starts out completed with true, so Wait returns true once no edit is
 * pending.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI
{
    public class FilePaneEditManager
    {
        private readonly Action finishEditAction;
        private TaskCompletionSource<bool> finishEditTCS;

        public FilePaneEditManager(Action finishEditAction)
        {
            this.finishEditAction = finishEditAction;

            finishEditTCS = new TaskCompletionSource<bool>();
            finishEditTCS.TrySetResult(true);
        }

        public void Start()
        {
            finishEditTCS = new TaskCompletionSource<bool>();
        }

        public void Restart()
        {
            finishEditTCS.TrySetResult(false);
            Start();
        }

        public void Stop()
        {
            finishEditTCS.TrySetResult(true);
        }

        public bool Wait()
        {
            // The task is captured before finishEditAction runs, so a Start or Restart inside that
            // action replaces the field without changing what this call waits on.
            var task = finishEditTCS.Task;
            finishEditAction();
            task.WaitWithMsgPump();
            return task.Result;
        }
    }
}
