/*
 * Holds a read-only snapshot of one SFTP directory entry, either built from caller-supplied values
 * or copied from an SSH.NET SftpFile, whose values are read once at construction.
 */
using Renci.SshNet.Sftp;
using System;

namespace CloudStorageService.SFTP
{
    class SFTPFileInfo
    {
        private string _id;
        private bool _isDir;
        private string _name;
        private DateTime _modifiedDate;
        private long _size;
        public string Id { get { return _id; } }
        public bool IsDir { get { return _isDir; } }
        public string Name { get { return _name; } }
        public DateTime ModifiedDate { get { return _modifiedDate; } }
        public long Size { get { return _size; } }
        /// <summary>
        /// The flag comes first here, before the identifier, so positional calls must keep this
        /// order.
        /// </summary>
        public SFTPFileInfo(bool isDir,string id, string name,DateTime modifiedDate,long size)
        {
            _isDir = isDir;
            _id = id;
            _name = name;
            _modifiedDate = modifiedDate;
            _size = size;
        }
        public SFTPFileInfo(SftpFile sftpFile)
        {
            _isDir = sftpFile.IsDirectory;
            // The full remote path serves as the identifier, while Name keeps only the entry's own
            // name.
            _id = sftpFile.FullName;
            _name = sftpFile.Name;
            _modifiedDate = sftpFile.LastWriteTime;
            _size = sftpFile.Length;
        }
    }
}
