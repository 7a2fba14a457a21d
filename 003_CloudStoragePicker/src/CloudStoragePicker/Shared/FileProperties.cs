using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the properties box of a file or folder shows.
    /// </summary>
    public class FileProperties
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
        public long Size { get; set; }
        public long CompressedSize { get; set; }
        public string Ratio { get; set; }
        public DateTime Create { get; set; }
        public DateTime Modified { get; set; }
        public bool IsFile { get; set; }
        public bool IsCloud { get; set; }
    }
}
