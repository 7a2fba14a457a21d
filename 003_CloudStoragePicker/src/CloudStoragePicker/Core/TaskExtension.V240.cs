using System;
using System.Threading.Tasks;

namespace CloudStorageService
{
    public static partial class TaskExtension
    {
        /// <summary>
        /// Runs the action; an exception it throws faults the task of tcs.
        /// </summary>
        public static void Execute<T>(this TaskCompletionSource<T> tcs, Action action)
        {
            TaskFactoryExtension.RunTCSAction(tcs, action);
        }
    }
}
