using System;
using System.Threading.Tasks;

namespace CloudStorageService
{
    public static partial class TaskFactoryExtension
    {
        /// <summary>
        /// The typed factory's form (Task&lt;T&gt;.Factory) of StartNewTaskOnlyInSTA.
        /// </summary>
        public static Task<T> StartNewTaskOnlyInSTA<T>(this TaskFactory<T> factory, Func<T> action)
        {
            return Task.Factory.StartNewTaskOnlyInSTA<T>(action);
        }
    }
}
