using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// Starts work that completes a TaskCompletionSource, and makes finished tasks.
    /// </summary>
    public static partial class TaskFactoryExtension
    {
        /// <summary>
        /// Runs action at once with a new source and returns its task; an exception thrown by
        /// action faults the task.
        /// </summary>
        public static Task StartNewTCS(this TaskFactory factory, Action<TaskCompletionSource<VoidTaskResult>> action)
        {
            var tcs = new TaskCompletionSource<VoidTaskResult>();
            RunTCS(tcs, action);
            return tcs.Task;
        }

        public static Task<T> StartNewTCS<T>(this TaskFactory<T> factory, Action<TaskCompletionSource<T>> action)
        {
            var tcs = new TaskCompletionSource<T>();
            RunTCS(tcs, action);
            return tcs.Task;
        }

        public static Task<T> StartNewTCS<T>(this TaskFactory factory, Action<TaskCompletionSource<T>> action)
        {
            var tcs = new TaskCompletionSource<T>();
            RunTCS(tcs, action);
            return tcs.Task;
        }

        static void RunTCS<T>(TaskCompletionSource<T> tcs, Action<TaskCompletionSource<T>> action)
        {
            try
            {
                action(tcs);
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        }

        public static Task CompletedTask(this TaskFactory factory)
        {
            var tcs = new TaskCompletionSource<VoidTaskResult>();
            tcs.SetResult(default(VoidTaskResult));
            return tcs.Task;
        }

        public static Task<T> CompletedTask<T>(this TaskFactory<T> factory, T result)
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetResult(result);
            return tcs.Task;
        }

        public static Task FaultedTask(this TaskFactory factory, Exception exception)
        {
            var tcs = new TaskCompletionSource<VoidTaskResult>();
            tcs.SetException(exception);
            return tcs.Task;
        }

        public static Task<T> FaultedTask<T>(this TaskFactory<T> factory, Exception exception)
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetException(exception);
            return tcs.Task;
        }

        /// <summary>
        /// Runs action on a new single-threaded-apartment thread (COM objects such as the portable
        /// device and shell interfaces need one).
        /// </summary>
        public static Task<T> StartNewTaskOnlyInSTA<T>(this TaskFactory factory, Func<T> action)
        {
            var tcs = new TaskCompletionSource<T>();
            var thread = new Thread(() =>
            {
                try
                {
                    tcs.SetResult(action());
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        public static Task StartNewTaskOnlyInSTA(this TaskFactory factory, Action action)
        {
            return factory.StartNewTaskOnlyInSTA<VoidTaskResult>(() => { action(); return default(VoidTaskResult); });
        }

        public static Task<T> StartNewTaskInSTA<T>(this TaskFactory factory, Func<T> action)
        {
            return factory.StartNewTaskOnlyInSTA(action);
        }

        public static Task StartNewTaskInSTA(this TaskFactory factory, Action action)
        {
            return factory.StartNewTaskOnlyInSTA(action);
        }

        /// <summary>
        /// When any task ends, action gets it; an exception thrown by action faults tcs.
        /// </summary>
        public static void ContinueWhenAnyTCSTask<TR, T>(this TaskFactory factory, Task<TR>[] tasks, TaskCompletionSource<T> tcs, Action<Task<TR>> action)
        {
            TaskExtension.HandOn(tcs);
            factory.ContinueWhenAny(tasks, task => RunTCSAction(tcs, () => action(task)),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// When all tasks end, action gets them; an exception thrown by action faults tcs.
        /// </summary>
        public static void ContinueWhenAllTCSTask<T>(this TaskFactory factory, Task[] tasks, TaskCompletionSource<T> tcs, Action<Task[]> action)
        {
            TaskExtension.HandOn(tcs);
            factory.ContinueWhenAll(tasks, all => RunTCSAction(tcs, () => action(all)),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public static void ContinueWhenAllTCSTask<TR, T>(this TaskFactory factory, Task<TR>[] tasks, TaskCompletionSource<T> tcs, Action<Task<TR>[]> action)
        {
            TaskExtension.HandOn(tcs);
            factory.ContinueWhenAll(tasks, all => RunTCSAction(tcs, () => action(all)),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// When all tasks end, action runs, unless one of them faulted: then the first fault ends tcs.
        /// </summary>
        public static void ContinueWhenAllTCS<T>(this TaskFactory factory, Task[] tasks, TaskCompletionSource<T> tcs, Action action)
        {
            factory.ContinueWhenAllTCSTask(tasks, tcs, all =>
            {
                var failed = Array.Find(all, t => t.IsFaulted);
                if (failed != null)
                    tcs.TrySetException(failed.Exception.InnerExceptions);
                else
                    action();
            });
        }

        internal static void RunTCSAction<T>(TaskCompletionSource<T> tcs, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        }
    }

    /// <summary>
    /// Hands the outcome of a task on to a TaskCompletionSource.
    /// </summary>
    public static partial class TaskExtension
    {
        public static void SetResult(this TaskCompletionSource<VoidTaskResult> tcs)
        {
            tcs.SetResult(default(VoidTaskResult));
        }

        public static bool TrySetResult(this TaskCompletionSource<VoidTaskResult> tcs)
        {
            return tcs.TrySetResult(default(VoidTaskResult));
        }

        /// <summary>
        /// Moves a fault or a cancellation of task to tcs. Returns false when task ran to completion.
        /// </summary>
        static bool TransferFault<T>(Task task, TaskCompletionSource<T> tcs)
        {
            if (task.IsFaulted)
            {
                tcs.TrySetException(task.Exception.InnerExceptions);
                return true;
            }
            if (task.IsCanceled)
            {
                tcs.TrySetCanceled();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The source whose ContinueWithTCSTask continuation runs on this thread, and whether the
        /// continuation has handed it on (to a helper of this class, a delay or a posted action).
        /// </summary>
        [ThreadStatic] static object _continuing;
        [ThreadStatic] static bool _handedOn;

        /// <summary>
        /// Marks the running continuation's source as handed on to work that ends it later; with
        /// no source given, whatever the continuation starts counts (a delay, a posted action).
        /// </summary>
        internal static void HandOn(object tcs = null)
        {
            if (_continuing != null && (tcs == null || tcs == _continuing))
                _handedOn = true;
        }

        static Task Continue<T>(Task task, TaskCompletionSource<T> tcs, Action<Task> action)
        {
            HandOn(tcs);
            return task.ContinueWith(action, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Runs action on the ended task; where task faulted or was cancelled and action neither
        /// ended tcs nor handed it on, the fault or cancellation ends tcs.
        /// </summary>
        static void RunEndingTCS<T>(Task task, TaskCompletionSource<T> tcs, Action action)
        {
            var outer = _continuing;
            var outerHandedOn = _handedOn;
            _continuing = tcs;
            _handedOn = false;
            try
            {
                TaskFactoryExtension.RunTCSAction(tcs, action);
                if (!_handedOn && !tcs.Task.IsCompleted)
                    TransferFault(task, tcs);
            }
            finally
            {
                _continuing = outer;
                _handedOn = outerHandedOn;
            }
        }

        /// <summary>
        /// On success action runs; a fault or cancellation goes to tcs.
        /// </summary>
        public static void ContinueWithTCS<T>(this Task task, TaskCompletionSource<T> tcs, Action action)
        {
            Continue(task, tcs, t =>
            {
                if (!TransferFault(t, tcs))
                    TaskFactoryExtension.RunTCSAction(tcs, action);
            });
        }

        public static void ContinueWithTCS<TR, T>(this Task<TR> task, TaskCompletionSource<T> tcs, Action<TR> action)
        {
            Continue(task, tcs, t =>
            {
                if (!TransferFault(t, tcs))
                    TaskFactoryExtension.RunTCSAction(tcs, () => action(task.Result));
            });
        }

        /// <summary>
        /// action gets the task whatever its outcome; an exception it throws faults tcs, and a
        /// fault or cancellation that action leaves tcs unset by ends tcs.
        /// </summary>
        public static void ContinueWithTCSTask<T>(this Task task, TaskCompletionSource<T> tcs, Action<Task> action)
        {
            Continue(task, tcs, t => RunEndingTCS(t, tcs, () => action(t)));
        }

        public static void ContinueWithTCSTask<TR, T>(this Task<TR> task, TaskCompletionSource<T> tcs, Action<Task<TR>> action)
        {
            Continue(task, tcs, t => RunEndingTCS(t, tcs, () => action(task)));
        }

        /// <summary>
        /// On success action runs; a fault goes to exceptionHandler (or straight to tcs when none
        /// is given), a cancellation cancels tcs.
        /// </summary>
        public static void ContinueWithExceptionHandlerTCS<T>(this Task task, TaskCompletionSource<T> tcs, Action action, Action<TaskCompletionSource<T>, AggregateException> exceptionHandler = null)
        {
            Continue(task, tcs, t => HandleOutcome(t, tcs, action, exceptionHandler));
        }

        public static void ContinueWithExceptionHandlerTCS<TR, T>(this Task<TR> task, TaskCompletionSource<T> tcs, Action<TR> action, Action<TaskCompletionSource<T>, AggregateException> exceptionHandler = null)
        {
            Continue(task, tcs, t => HandleOutcome(t, tcs, () => action(task.Result), exceptionHandler));
        }

        /// <summary>
        /// The form whose handler also gets a state object.
        /// </summary>
        public static void ContinueWithExceptionHandlerTCS<T, TState>(this Task task, TaskCompletionSource<T> tcs, Action action, Action<TaskCompletionSource<T>, AggregateException, TState> exceptionHandler, TState state)
        {
            Continue(task, tcs, t => HandleOutcome(t, tcs, action, (s, e) => exceptionHandler(s, e, state)));
        }

        public static void ContinueWithExceptionHandlerTCS<TR, T, TState>(this Task<TR> task, TaskCompletionSource<T> tcs, Action<TR> action, Action<TaskCompletionSource<T>, AggregateException, TState> exceptionHandler, TState state)
        {
            Continue(task, tcs, t => HandleOutcome(t, tcs, () => action(task.Result), (s, e) => exceptionHandler(s, e, state)));
        }

        static void HandleOutcome<T>(Task task, TaskCompletionSource<T> tcs, Action action, Action<TaskCompletionSource<T>, AggregateException> exceptionHandler)
        {
            if (task.IsFaulted && exceptionHandler != null)
            {
                try
                {
                    exceptionHandler(tcs, task.Exception);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }
            else if (!TransferFault(task, tcs))
                TaskFactoryExtension.RunTCSAction(tcs, action);
        }

        /// <summary>
        /// The result of task becomes the result of tcs; a fault goes to exceptionHandler.
        /// </summary>
        public static void CompleteWithExceptionHandlerTCS<T>(this Task<T> task, TaskCompletionSource<T> tcs, Action<TaskCompletionSource<T>, AggregateException> exceptionHandler)
        {
            task.ContinueWithExceptionHandlerTCS(tcs, result => tcs.TrySetResult(result), exceptionHandler);
        }

        public static void CompleteWithExceptionHandlerTCS(this Task task, TaskCompletionSource<VoidTaskResult> tcs, Action<TaskCompletionSource<VoidTaskResult>, AggregateException> exceptionHandler)
        {
            task.ContinueWithExceptionHandlerTCS(tcs, () => tcs.TrySetResult(), exceptionHandler);
        }

        public static void CompleteWithTCS<T>(this Task<T> task, TaskCompletionSource<T> tcs)
        {
            task.TransferToTCS(tcs);
        }

        public static void CompleteWithTCS(this Task task, TaskCompletionSource<VoidTaskResult> tcs)
        {
            task.TransferToTCS(tcs);
        }

        /// <summary>
        /// Result, fault or cancellation of task goes to tcs as it is.
        /// </summary>
        public static void TransferToTCS<T>(this Task<T> task, TaskCompletionSource<T> tcs)
        {
            Continue(task, tcs, t =>
            {
                if (!TransferFault(t, tcs))
                    tcs.TrySetResult(task.Result);
            });
        }

        /// <summary>
        /// A task without a result ends tcs with its default value.
        /// </summary>
        public static void TransferToTCS<T>(this Task task, TaskCompletionSource<T> tcs)
        {
            Continue(task, tcs, t =>
            {
                if (!TransferFault(t, tcs))
                    tcs.TrySetResult(default(T));
            });
        }

        /// <summary>
        /// Marks a fault of task as seen, so it is not raised as unobserved; returns task itself.
        /// </summary>
        public static T IgnoreExceptions<T>(this T task) where T : Task
        {
            task.ContinueWith(t => { var ignored = t.Exception; }, CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            return task;
        }

        /// <summary>
        /// Waits for task while the calling thread keeps handling its window messages.
        /// </summary>
        public static void WaitWithMsgPump(this Task task)
        {
            while (!task.Wait(20))
                System.Windows.Forms.Application.DoEvents();
            task.Wait();
        }

        public static T GetResultWithMsgPump<T>(this Task<T> task)
        {
            ((Task)task).WaitWithMsgPump();
            return task.Result;
        }
    }
}
