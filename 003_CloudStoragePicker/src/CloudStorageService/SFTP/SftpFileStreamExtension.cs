using System.IO;
using Renci.SshNet.Sftp;

namespace CloudStorageService.SFTP
{
    internal static class SftpFileStreamExtension
    {
        /// <summary>
        /// Moves the stream to offset bytes from its start.
        /// </summary>
        public static void SetPosition(this SftpFileStream stream, long offset)
        {
            stream.Seek(offset, SeekOrigin.Begin);
        }
    }
}
