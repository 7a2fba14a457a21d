using System;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService
{
    /// <summary>
    /// The share-data calls of the NAS service: an access token handed to the other processes of
    /// the same account through the handler's shared data, with the span it is valid in.
    /// </summary>
    public static class ShareDataExtension
    {
        /// <summary>
        /// Runs action with the account's shared data (taken under the exclusive lock when asked);
        /// a failure to get it, or one thrown by action, ends tcs. The lock is taken, used and
        /// given back on the calling thread: a mutex belongs to the thread that took it.
        /// </summary>
        public static void AcquireShareDataTCS<T>(this IAuthHandler handler, bool lockExclusive, TaskCompletionSource<T> tcs, Action<IShareData> action)
        {
            IShareData shareData;
            try
            {
                shareData = handler.AcquireShareData(lockExclusive).Result;
            }
            catch (AggregateException ex)
            {
                tcs.TrySetException(ex.InnerExceptions);
                return;
            }
            try
            {
                action(shareData);
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        }

        /// <summary>
        /// Keeps the token with its start and end: two little-endian ints, then the token's UTF-8 bytes.
        /// </summary>
        public static void Write(this IShareData shareData, MelveRix token, int validStart, int validEnd)
        {
            byte[] tokenBytes = token == null ? new byte[0] : token.ToUTF8ByteArray();
            var data = new byte[8 + tokenBytes.Length];
            BitConverter.GetBytes(validStart).CopyTo(data, 0);
            BitConverter.GetBytes(validEnd).CopyTo(data, 4);
            tokenBytes.CopyTo(data, 8);
            Array.Clear(tokenBytes, 0, tokenBytes.Length);
            shareData.Data = data;
        }

        /// <summary>
        /// Disposes what is there; nothing for null.
        /// </summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
