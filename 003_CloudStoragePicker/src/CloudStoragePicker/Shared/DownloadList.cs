using System.Collections.Generic;

namespace CloudStoragePicker
{
    /// <summary>
    /// The entries a pane hands the host or a file operation, in order.
    /// Partial, so each part can declare the members it adds.
    /// </summary>
    public partial class DownloadList
    {
        readonly List<DownloadItem> _items = new List<DownloadItem>();

        public DownloadList()
        {
        }

        public DownloadList(params DownloadItem[] items)
        {
            _items.AddRange(items);
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public DownloadItem this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(DownloadItem item)
        {
            _items.Add(item);
        }
    }
}
