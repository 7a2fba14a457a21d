namespace CloudStoragePicker
{
    public partial class DownloadList
    {
        public void Clear()
        {
            _items.Clear();
        }

        public void Remove(DownloadItem item)
        {
            _items.Remove(item);
        }
    }
}
