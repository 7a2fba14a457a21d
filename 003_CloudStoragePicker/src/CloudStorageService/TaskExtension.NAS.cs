using System.Threading.Tasks;

namespace CloudStorageService
{
    public static partial class TaskFactoryExtension
    {
        /// <summary>
        /// A finished task with result, made from the plain factory (Task.Factory).
        /// </summary>
        public static Task<T> CompletedTask<T>(this TaskFactory factory, T result)
        {
            return Task<T>.Factory.CompletedTask(result);
        }
    }
}
