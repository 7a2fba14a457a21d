/*
 * Helpers that UTF-8 encode a string and write it to a stream, either synchronously or as a task.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace IMService.XMPP
{
    static class StreamExtensionEx
    {
        public static void Write(this Stream stream, string str, CancellationToken cancellationToken)
        {
            byte[] data = Encoding.UTF8.GetBytes(str);
            // With the token already cancelled the write is skipped silently rather than throwing.
            if (!cancellationToken.IsCancellationRequested)
            {
                stream.Write(data, 0, data.Length);
            }
        }

        public static Task WriteAsync(this Stream stream, string str, CancellationToken cancellationToken)
        {
            byte[] data = Encoding.UTF8.GetBytes(str);
            // The token is passed on to the stream, so cancellation shows up as a cancelled task.
            return stream.WriteAsync(data, 0, data.Length, cancellationToken);
        }
    }
}
