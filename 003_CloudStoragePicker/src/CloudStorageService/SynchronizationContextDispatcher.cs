using System;
using System.Threading;

namespace CloudStorageService
{
    /// <summary>
    /// Wraps an action so it runs on the synchronization context current at wrapping time (the UI
    /// thread that started a sign-in or a listing), or directly where there is none.
    /// </summary>
    public static class SynchronizationContextDispatcher
    {
        public static Action<T> CreateAction<T>(Action<T> action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
                return action;
            return arg => Post(context, () => action(arg));
        }

        public static Action<T1, T2, T3> CreateAction<T1, T2, T3>(Action<T1, T2, T3> action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
                return action;
            return (arg1, arg2, arg3) => Post(context, () => action(arg1, arg2, arg3));
        }

        public static Action<T1, T2, T3, T4> CreateAction<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
                return action;
            return (arg1, arg2, arg3, arg4) => Post(context, () => action(arg1, arg2, arg3, arg4));
        }

        /// <summary>
        /// A posted action ends later what the running continuation hands it (TaskExtension.HandOn).
        /// </summary>
        static void Post(SynchronizationContext context, Action action)
        {
            TaskExtension.HandOn();
            context.Post(state => action(), null);
        }
    }
}
