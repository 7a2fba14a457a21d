using System;

namespace CloudStorageService.FTP
{
    /// <summary>
    /// One record of a folder listing; the values are set once and a fresh listing is needed to
    /// see later server changes.
    /// </summary>
    class FTPFileInfo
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
        public FTPFileInfo(bool isDir, string id, string name, DateTime modifiedDate, long size)
        {
            _isDir = isDir;
            _id = id;
            _name = name;
            _modifiedDate = modifiedDate;
            _size = size;
        }
    }
}
